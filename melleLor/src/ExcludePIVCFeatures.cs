/*
 * Reports PIV card support as disabled, the opposite of DefaultFeatures.
 */
namespace melleLor
{
    public class ExcludePIVCFeatures : ISupportedFeatures
    {
        #region ISupportedFeatures Members

        public bool SupportsPIVCcards { get { return false; } }
        
        #endregion
    }
}
