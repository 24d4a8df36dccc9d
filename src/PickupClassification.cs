/// <summary>
/// Pickup kinds; undefined is 0 and so the default, separate from none.
/// </summary>
public enum PickupClassification
{
    undefined,
    none,
    stampBlue,
    wing,
    speedBooster,
    speedBoosterSpecial,
    missionTimer,
    genericSpecial,
    allInOne_Key,
    allInOne_Tullips,
    allInOne_WoodenShoe
}
