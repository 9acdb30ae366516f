/*
 * Keeps one static flag, m_UseSSL, readable and settable from anywhere.
 */
namespace ezIntegDotNetDemo
{
    public class Global
    {
        public static bool m_UseSSL;
    }
}
