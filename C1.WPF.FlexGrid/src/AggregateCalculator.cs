/*
 * Reduces a block of grid cells to one decimal statistic such as a sum, average, extreme or
 * variance. Custom aggregates go to the grid's custom-aggregate hook, and its result is returned
 * as is. Every other kind is computed in one pass. The pass skips out-of-bounds and excluded
 * cells, turns booleans into 1 or 0, drops empty strings and dates, and keeps only values the grid
 * can convert to decimal. The running count, sum, sum of squares, minimum and maximum then feed a
 * switch on the aggregate kind.
 */
using System;
using C1.WPF.FlexGrid;

/// <summary>
/// Calculates aggregate values over a range of grid cells.
/// </summary>
internal static class AggregateCalculator
{
    internal static decimal ComputeAggregate(C1FlexGrid grid, Aggregate aggregate, CellRange range)
    {
        if (aggregate == Aggregate.Custom)
        {
            var args = new CustomAggregateEventArgs(grid.Cells, range);
            grid.OnCustomAggregate(args);
            return args.Result;
        }

        // Min and max are seeded from the first numeric value through hasValue, so with no numeric
        // cells every result is 0.
        decimal count = 0, sum = 0, sumSquares = 0, max = 0, min = 0;
        bool hasValue = false;
        // Squares are summed only for the four variance and deviation kinds.
        bool needSquares = aggregate == Aggregate.Std || aggregate == Aggregate.Var ||
                           aggregate == Aggregate.StdPop || aggregate == Aggregate.VarPop;

        foreach (CellRange cell in range.Cells)
        {
            if (!grid.IsRangeInBounds(cell))
                continue;

            var row = grid.Rows[cell.Row];
            var column = grid.Columns[cell.Column];
            if (!grid.IncludeInAggregate(row, column))
                continue;

            object value = row.GetDataRaw(column);
            if (Equals(value, string.Empty))
                value = null;
            if (value is bool)
                value = (bool)value ? 1 : 0;
            if (value is DateTime)
                value = null;

            if (value != null && grid.TryConvertValue(ref value, typeof(decimal)))
            {
                var number = (decimal)value;
                if (!hasValue)
                {
                    hasValue = true;
                    max = min = number;
                }
                if (number < min)
                    min = number;
                if (number > max)
                    max = number;
                sum += number;
                if (needSquares)
                    sumSquares += number * number;
                // Only numeric cells are counted, so blank or text cells don't lower the average.
                count++;
            }
        }

        decimal average = count == 0 ? 0 : sum / count;
        switch (aggregate)
        {
            case Aggregate.Average:
                return average;
            case Aggregate.Count:
                return count;
            case Aggregate.Maximum:
                return max;
            case Aggregate.Minimum:
                return min;
            case Aggregate.Range:
                return max - min;
            case Aggregate.Sum:
                return sum;
            case Aggregate.VarPop:
                // Population variance is the mean of the squares minus the squared mean. For 2 and
                // 4 that is 20/2 - 3*3 = 1. Fewer than two values give 0.
                return count <= 1 ? 0 : sumSquares / count - average * average;
            case Aggregate.StdPop:
                // The square root is taken in double, so the result has double precision.
                return count <= 1 ? 0 : (decimal)Math.Sqrt((double)(sumSquares / count - average * average));
            case Aggregate.Var:
                // Sample variance rescales the population figure by count/(count-1), so 2 and 4
                // give 1*2/1 = 2.
                return count <= 1 ? 0 : (sumSquares / count - average * average) * count / (count - 1);
            case Aggregate.Std:
                return count <= 1 ? 0 : (decimal)Math.Sqrt((double)((sumSquares / count - average * average) * count / (count - 1)));
            default:
                return 0;
        }
    }
}
