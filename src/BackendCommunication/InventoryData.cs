/*
 * Serializable inventory snapshot holding stamp and diamond totals plus a list of item entries.
 */
namespace BackendCommunication
{
    using System.Collections.Generic;
    using System;

    [Serializable]
    public class InventoryData
    {
        public int stamps;
        public int diamonds;
        public List<InventoryItem> items;
    }
}
