/*
 * Describes a PIV card reached through a PC/SC reader. It exposes the reader and context objects,
 * the card data read from it, and a load, verify and unload cycle keyed by reader name.
 * TokenGeneration hands one to the hash-signing step and, once a pass is made, calls UnloadCard
 * with the same reader name.
 */
namespace melleLor
{
    using System.Collections.Generic;
    using PCSC;
    using PCSC.Iso7816;
    using log4net;

    /// <summary>
    /// Defines the <see cref="IPivCard" />.
    /// </summary>
    public interface IPivCard
    {
        IsoReader myReader   {  get; set; }
        ISCardContext ctxBase  {  get; set; }
        IContextFactory Context { get; set; }
        IReadOnlyList<string> ReaderList { get; }
        int UserCardType { get; set; }
        byte[] Fingerprint { get; }
        byte[] ChuidFascn { get; }
        byte[] X509Cert { get; }
        string ECCSet {  get; set; }
        IReaderInfo GetReaderInfo();
        bool VerifyCard(string readerName, string disposition);
        void LoadCard(string readerName, ILog logger, string pin, bool logObjects);
        bool IsLoaded { get; }
        bool IsValidated { get; }
        bool IsValidGuid { get; }
        bool IsVirtualCard { get; set; }
        void UnloadCard(string readerName);
    }
}
