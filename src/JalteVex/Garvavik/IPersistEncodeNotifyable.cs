namespace JalteVex.Garvavik
{
    /// <summary>
    /// Told before and after the encoder reads its members.
    /// </summary>
    public interface IPersistEncodeNotifyable
    {
        void PreDataGet();
        void PostDataGet();
    }
}
