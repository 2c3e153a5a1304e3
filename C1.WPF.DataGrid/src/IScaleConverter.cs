/*
 * Contract converting between a double scale and integer units, with change notification.
 */
using System;

internal interface IScaleConverter
{
	double Scale
	{
		get;
	}

	int TryConvertToUnits(double value, out double units);

	double ConvertToScale(int units);

	event EventHandler ValueChanged;
}
