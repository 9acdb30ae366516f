/*
 * Reads the return-data length shared by the authentication and administration replies: after
 * ReturnMessage has parsed its own fields, it reads an 8-digit decimal field at fixed offset 362.
 */
namespace com.pelberix.ezIntegrator.VIPMessage
{
    /// <summary>
    /// Base of most replies from Return Authentication (vipav.f40) and Return Administration (vipad.f60) messages
    /// </summary>
    public class BaseRacReturnMessage : ReturnMessage
    {
        public int ReturnDataLength;

        public const int ReturnData_OFFSET = 362;
        public const int ReturnData_BYTES = 8;

        public BaseRacReturnMessage() {}
        public BaseRacReturnMessage( string name, int length ) : base( name, length  ) {}

        protected override int fillBody(int offset)
        {
            offset = base.fillBody( offset );

            // The absolute offset ignores where base parsing stopped, and reading 8 bytes returns
            // 370.
            offset = ReturnData_OFFSET;
            ReturnDataLength = IntBytes( ref offset, ReturnData_BYTES );

            return offset;
        }
    }
}
