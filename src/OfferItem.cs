/*
 * Serializable shop offer with its prices, its contained item ids and an end time.
 */
using UnityEngine;
using System;

[Serializable]
public class OfferItem
{
    public string name;
    public int id;
    public int diamondPrice;
    public int stampsPrice;
    public int[] itemsIds;
    public DateTime offerEndTime;
}
