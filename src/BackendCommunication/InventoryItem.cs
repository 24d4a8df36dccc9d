/*
 * Serializable inventory entry holding an item's name, its owned amount and an id.
 */
namespace BackendCommunication
{
    using System;

    [Serializable]
    public class InventoryItem
    {
        public string name;
        public int amount;
        public int id;
    }
}
