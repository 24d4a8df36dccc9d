/// <summary>
/// Callback that receives one FlightRewardData reward on each call.
/// </summary>
public delegate void FlightRewardDelegate(FlightRewardData reward);
