/*
 * Reports whether PIVC cards are supported.
 */
namespace melleLor
{
    /// <summary>
    /// Defines the <see cref="ISupportedFeatures" />.
    /// </summary>
    public interface ISupportedFeatures
    {
        bool SupportsPIVCcards { get; }
    }
}
