using System;
namespace com.pelberix.ezIntegrator
{
	/// <summary> This struct defines the possible SMF Record Generation exception codes.
	/// 
	/// </summary>
	public struct ezIntegSmfRecordGenerationExceptionCodes
	{
	  /// <property>  EZINTEG_DATA_WAS_LOST  </property>
	  /// <summary> Exception code 1572864; There was not sufficient storage to complete record generation. </summary>
	  public readonly static int EZINTEG_DATA_WAS_LOST = 1572864;

	  /// <property>  EZINTEG_SMF_NOT_ACTIVE  </property>
	  /// <summary> Exception code 1048576; The record generation request failed because SMF is not active. </summary>
	  public readonly static int EZINTEG_SMF_NOT_ACTIVE = 1048576;

	  /// <property>  EZINTEG_RDW_LENGTH_IS_LESS_THAN_18_BYTES  </property>
	  /// <summary> Exception code 524288; The record generation request failed because the record's RDW length was determined to be
	  ///less than 18 bytes. 
	  /// </summary>
	  public readonly static int EZINTEG_RDW_LENGTH_IS_LESS_THAN_18_BYTES = 524288;

	  /// <property>  EZINTEG_SMF_EXIT_SUPPRESSED_THE_RECORD  </property>
	  /// <summary> Exception code 1310720; The request failed because the record was suppressed by the SMF EXIT. </summary>
	  public readonly static int EZINTEG_SMF_EXIT_SUPPRESSED_THE_RECORD = 1310720;
	}
}
