/*
 * Owns a temp file that Path.GetTempFileName creates at construction, and deletes it on Dispose,
 * or from the finalizer if Dispose is never called.
 */
using System;
using System.IO;

using AlriDex.Common;

namespace Belnedex.Brarerex.AcLoad7.Model.Logic.IO.Import
{
    public class TemporaryFile : IDisposable
    {
        bool disposed;
        public string FullName
            => this.fullName;
        string fullName = Path.GetTempFileName();

        ~TemporaryFile()
            => this.Dispose();

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            // Repeat calls do nothing, and a failed delete is only logged but still marks the
            // object disposed.
            if (this.disposed) return;
            try
            {
                File.Delete(this.fullName);
            }
            catch (Exception e)
            {
                e.DebugException();
            }
            this.disposed = true;
        }
    }
}
