/*
 * Lists the named color themes. ColorPaletteEditor adds one ColorPalette entry to its drop-down
 * for each value returned, so adding a value here adds an entry there.
 */
namespace C1.WPF.Extended
{
    /// <summary>
    /// Specifies a predefined color theme.
    /// </summary>
    public enum Office2007ColorTheme
    {
        Standard,
        Highlight,
        Office,
        GrayScale,
        Apex,
        Aspect,
        Civic,
        Concourse,
        Equity,
        Flow,
        Foundry,
        Median,
        Metro,
        Module,
        Opulent,
        Oriel,
        Origin,
        Paper,
        Solstice,
        Technic,
        Trek,
        Urban,
        Verve
    }
}
