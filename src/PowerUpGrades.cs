/// <summary>
/// Power-up grades rising one step each, from Bronze (0) to Gold (2).
/// </summary>
public enum PowerUpGrades
{
    Bronze,
    Silver,
    Gold
}
