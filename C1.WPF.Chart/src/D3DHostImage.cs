/*
 * Shows Direct3D 11 output in WPF by making a D3DImage the Source of this Image and giving it a
 * Direct3D 9Ex surface that shares memory with a Direct3D 11 texture. The constructor creates the
 * D3D9Ex device through Init. UpdateTexture wraps each new texture's shared handle and sets its
 * top surface as the back buffer, and InvalidateImage marks the image dirty after each frame.
 * ReleaseResources disposes the device and texture and drops the D3DImage, after which
 * IsRenderAvailable reports false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using D3D9 = C1.Util.DX.Direct3D9;
using D3D11 = C1.Util.DX.Direct3D11;
using System;

internal class D3DHostImage : System.Windows.Controls.Image
{
    [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = false)]
    private static extern IntPtr GetDesktopWindow();

    /// <summary>
    /// Reflection handle to the SetBackBuffer overload with a trailing bool; it stays null when
    /// that overload is absent, and every branch on it below picks between that overload and the
    /// two-argument one.
    /// </summary>
    private static readonly System.Reflection.MethodInfo _setBackBufferMI;

    static D3DHostImage()
    {
        try
        {
            // GetMethod returns null when no overload matches, and a swallowed reflection
            // exception also leaves the field null.
            _setBackBufferMI = typeof(D3DImage).GetMethod(
                        "SetBackBuffer", 
                        new Type[] 
                        {
                            typeof(D3DResourceType),
                            typeof(IntPtr),
                            typeof(bool)
                        });
        }
        catch { }
    }

    /// <summary>
    /// Zero means no device exists yet; Init sets it to 1 and ReleaseResources resets it, so Init
    /// builds at most one device per release cycle.
    /// </summary>
    private int _count = 0;
    private D3D9.DeviceEx _d3dDevice = null;
    private D3D9.Texture _texture = null;
    private D3DImage _d3dImage = null;
    private IntPtr _backBuffer = IntPtr.Zero;

    public D3DHostImage()
    {
        Canvas.SetLeft(this, 0);
        Canvas.SetTop(this, 0);

        HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        VerticalAlignment = System.Windows.VerticalAlignment.Top;

        _d3dImage = new D3DImage();
        // The front-buffer event is forwarded only when the fallback overload is missing, because
        // without software fallback the host has to react when the front buffer becomes
        // unavailable.
        if (_setBackBufferMI == null)
            _d3dImage.IsFrontBufferAvailableChanged += _isFrontBufferAvailableChanged;
        Source = _d3dImage;

        Init();
    }

    private void _isFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        FrontBufferAvailableChanged?.Invoke(sender, e);
    }

    private static void SetBackBuffer(D3DImage img, D3DResourceType resType, IntPtr backBuffer)
    {
        // The true argument turns on WPF's software fallback for the D3DImage.
        if (_setBackBufferMI != null)
            _setBackBufferMI.Invoke(img, new object[]
                        {
                            resType,
                            backBuffer,
                            true
                        });
        else
            img.SetBackBuffer(resType, backBuffer);
    }

    private IntPtr GetHandle(D3D11.Texture2D target)
    {
        using (var res = target.QueryInterface<C1.Util.DX.DXGI.Resource>())
        {
            var r = res.GetSharedHandle();
            return r;
        }
    }

    /// <summary>
    /// Only these three DXGI formats have a D3D9 match here; any other format yields _UNKNOWN,
    /// which is passed unchanged to texture creation.
    /// </summary>
    private D3D9.Format GetD3DSupportedFormat(D3D11.Texture2D source)
    {
        switch (source.Description.Format)
        {
            case C1.Util.DX.DXGI.Format.R10G10B10A2UNorm:
                return D3D9.Format._2101010;
            case C1.Util.DX.DXGI.Format.R16G16B16A16Float:
                return D3D9.Format._A16B16G16R16F;
            case C1.Util.DX.DXGI.Format.B8G8R8A8UNorm:
                return D3D9.Format._A8R8G8B8;
        }
        return D3D9.Format._UNKNOWN;
    }
    private void SetBackBuffer(IntPtr pointer)
    {
        _d3dImage.Lock();
        SetBackBuffer(_d3dImage, D3DResourceType.IDirect3DSurface9, pointer);
        _d3dImage.Unlock();
    }

    #region public
    private void Init()
    {
        lock (_d3dImage)
        {
            if (_count != 0) return;

            _count = 1;
            var d3dContext = D3D9.Direct3DEx.Create();
            // Device creation needs a window handle, so the desktop window is supplied; what the
            // user sees comes through the D3DImage.
            var d3dpp = new D3D9.PresentParameters
            {
                Windowed = true,
                SwapEffect = D3D9.SwapEffect.Discard,
                DeviceWindowHandle = GetDesktopWindow(),
                PresentationInterval = D3D9.PresentInterval.Default
            };
            C1.Util.DX.DXUtil.Dispose(ref _d3dDevice);
            // Multithreaded allows use from several threads, and FpuPreserve keeps Direct3D 9 from
            // lowering the FPU precision that .NET double arithmetic depends on.
            _d3dDevice = D3D9.DeviceEx.Create(d3dContext, 0, D3D9.DeviceType.Hardware, IntPtr.Zero,
              D3D9.CreateFlags.HardwareVertexProcessing |
              D3D9.CreateFlags.Multithreaded |
              D3D9.CreateFlags.FpuPreserve
            , ref d3dpp);
            C1.Util.DX.DXUtil.Dispose(ref d3dContext);
        }
    }
    public void ReleaseResources()
    {
        lock (_d3dImage)
        {
            _count = 0;
            C1.Util.DX.DXUtil.Dispose(ref _d3dDevice);
            C1.Util.DX.DXUtil.Dispose(ref _texture);

            if (_d3dImage != null)
            {
                if(_setBackBufferMI == null)
                    _d3dImage.IsFrontBufferAvailableChanged -= _isFrontBufferAvailableChanged;
            }
            _d3dImage = null;
        }
    }

    public void UpdateTexture(D3D11.Texture2D texture)
    {
        if (texture == null) return;

        // The previous texture is released and the back buffer cleared so the D3DImage stops
        // referring to the old surface.
        if (_texture != null)
        {
            C1.Util.DX.DXUtil.Dispose(ref _texture);
            SetBackBuffer(IntPtr.Zero);
        }

        var d3dFormat = GetD3DSupportedFormat(texture);
        var handle = GetHandle(texture);
        // Opening the shared handle makes the D3D9 texture use the D3D11 texture's memory at the
        // same width and height with one mip level, so no pixels are copied.
        _texture = D3D9.Texture.Create(_d3dDevice, texture.Description.Width, texture.Description.Height, 1,
                                    D3D9.Usage.RenderTarget, d3dFormat, D3D9.Pool.Default, ref handle);

        using (var d3dSurface = _texture.GetSurfaceLevel(0))
        {
            // Level 0 is the only level, and its native pointer is passed as the IDirect3DSurface9
            // back buffer.
            _backBuffer = d3dSurface.NativePointer;
            SetBackBuffer(_backBuffer);
        }
    }
    public void InvalidateImage()
    {
        if (_texture != null)
        {
            if (DesiredSize.Width != this.Width ||
                DesiredSize.Height != this.Height)
            {
                Measure(new Size(this.Width, this.Height));
            }
            _d3dImage.Lock();
            // The dirty rectangle covers the whole surface so WPF recomposites the complete frame.
            _d3dImage.AddDirtyRect(new Int32Rect(0, 0, (int)_d3dImage.Width, (int)_d3dImage.Height));
            _d3dImage.Unlock();
        }
    }
    #endregion

    public bool IsRenderAvailable { get
        {
            if (_d3dImage == null) return false;
            // When the fallback overload is in use, this reports true regardless of the front
            // buffer.
            if (_setBackBufferMI != null) return true;
            return _d3dImage.IsFrontBufferAvailable;
        } }

    /// <summary>
    /// Raised only while the two-argument SetBackBuffer is in use, since the handler is attached
    /// only in that case.
    /// </summary>
    public event DependencyPropertyChangedEventHandler FrontBufferAvailableChanged;
}
