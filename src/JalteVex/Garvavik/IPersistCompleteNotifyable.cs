namespace JalteVex.Garvavik
{
    /// <summary>
    /// Told once the whole package it belongs to is encoded or decoded.
    /// </summary>
    public interface IPersistCompleteNotifyable
    {
        void EncodeComplete();
        void DecodeComplete();
    }
}
