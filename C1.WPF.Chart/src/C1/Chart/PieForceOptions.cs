using System;
using System.Collections.Generic;

namespace C1.Chart {
  /// <summary>
  /// Defines options for PieForce.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class PieForceOptions : System.ComponentModel.INotifyPropertyChanged {
    /// <summary>
    /// One instance is shared by every pie layout, so changing a value here affects all pie charts
    /// that lay out labels afterwards.
    /// </summary>
    private static PieForceOptions _instance;

    /// <summary>
    /// Gets the singleton instance.
    /// </summary>
    public static PieForceOptions Instance {
      // Lazy creation has no locking; two threads calling this at once could each build their own
      // instance.
      get {
        if (_instance == null) {
          _instance = new PieForceOptions();
        }
        return _instance;
      }
    }

    private double _radialDelta = 5;
    private double _radialStrength = 5;
    private double _collideStrength = .25;
    private int _iterations = 2;

    /// <summary>
    /// Gets or sets the amount of increased distance
    /// from label positioned around the circle and the item's appropriate
    /// point with the circle.
    /// Defaults to 5.
    /// </summary>
    public double RadialDelta {
      get { return _radialDelta; }
      set { SetField(ref _radialDelta, value, "RadialDelta"); }
    }


    /// <summary>
    /// Gets or sets the amount of correction after collision of the labels.
    /// Defaults to 0.25.
    /// </summary>
    public double CollideStrength {
      get { return _collideStrength; }
      set { SetField(ref _collideStrength, value, "CollideStrength"); }
    }

    /// <summary>
    /// Gets or sets the strength of the force.
    /// Defaults to 5.
    /// </summary>
    public double RadialStrength {
      get { return _radialStrength; }
      set { SetField(ref _radialStrength, value, "RadialStrength"); }
    }

    /// <summary>
    /// Gets or sets the number of collision iteration.
    /// Defaults to 2.
    /// </summary>
    public int Iterations {
      get { return _iterations; }
      set { SetField(ref _iterations, value, "Iterations"); }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Returns false and raises no event when the new value equals the old one; otherwise stores it
    /// and raises PropertyChanged with the given name.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, string propertyName) {
      if (EqualityComparer<T>.Default.Equals(field, value)) return false;
      field = value;
      OnPropertyChanged(propertyName);
      return true;
    }

    private void OnPropertyChanged(string propertyName) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
