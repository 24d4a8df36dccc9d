// Stands in for the GameAnalytics Unity SDK (GA.API.Design / Business / User): keeps the events it is sent, sends nothing.
using System.Collections.Generic;

public static class GA
{
    public static readonly GA_API API = new GA_API();

    // What the game reported, oldest first ("Design Visit:Main menu", "Business Monetization:x EUR 99", ...).
    internal static readonly List<string> Sent = new List<string>();
}

public class GA_API
{
    public readonly GA_Design Design = new GA_Design();
    public readonly GA_Business Business = new GA_Business();
    public readonly GA_User User = new GA_User();
}

public class GA_Design
{
    public void NewEvent(string eventName)
    {
        GA.Sent.Add("Design " + eventName);
    }

    public void NewEvent(string eventName, float eventValue)
    {
        GA.Sent.Add("Design " + eventName + " " + eventValue);
    }
}

public class GA_Business
{
    public void NewEvent(string eventName, string currency, int amount)
    {
        GA.Sent.Add("Business " + eventName + " " + currency + " " + amount);
    }
}

public class GA_User
{
    public enum Gender { Unknown, Male, Female }

    public void NewUser(Gender gender, int? birthYear, int? friendCount)
    {
        GA.Sent.Add("User " + gender + " " + birthYear + " " + friendCount);
    }
}
