/*
 * Reports PIV card support as enabled, the opposite of ExcludePIVCFeatures.
 */
namespace melleLor
{
    class DefaultFeatures : ISupportedFeatures
    {
        #region ISupportedFeatures Members

        public bool SupportsPIVCcards { get { return true; } }
        
        #endregion
    }
}
