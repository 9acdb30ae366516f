namespace com.pelberix.ezIntegrator
{
	/// <summary> This struct contains the characteristics of i-Integrator's ezIntegSMFRecord parameters.  
	/// 
	/// </summary>
	public struct ezIntegSMFRecordConsts
	{        
	  /// <property>  EZINTEG_VENDOR_LENGTH  </property>
	  /// <summary> Vendor name maximum name size that can be returned for ezIntegSMFRecordConsts.EZINTEG_VENDOR_LENGTH </summary>
	  public readonly static int EZINTEG_VENDOR_LENGTH = 24;

	  /// <property>  EZINTEG_PRODUCT_LENGTH  </property>
	  /// <summary> Product size that can be returned for ezIntegSMFRecordConsts.EZINTEG_PRODUCT_LENGTH </summary>
	  public readonly static int EZINTEG_PRODUCT_LENGTH = 24;
	}
}
