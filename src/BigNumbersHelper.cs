/*
 * Formats a float for display: values from 1000 up are divided by a thousand or a million and get
 * a K or M suffix, and anything smaller is rounded to a whole number.
 */
using System;

public static class BigNumbersHelper
{
	public static String ChangeNumber(float hugeNumber)
	{
		if(hugeNumber >= 1000 && hugeNumber < 1000000) //Tusen
		{
			return smallerAndSign(hugeNumber, 1000, "K");
		}
		if(hugeNumber >= 1000000) //Million
		{
			return smallerAndSign(hugeNumber, 1000000, "M");
		}
		
		return hugeNumber.ToString("F0");
	}
	
	private static String smallerAndSign(float hugeNumber, float amount, string signOfAmount)
	{
		float newNumber = hugeNumber / amount;
		String ret = String.Empty;
		// Fewer decimals as the scaled value grows: 2500 gives 2.50K, 45000 gives 45.0K and 250000
		// gives 250K.
		if (newNumber < 10)
		{
			ret = newNumber.ToString("F2");
		}
		else if(newNumber < 100)
		{
			ret = newNumber.ToString("F1");
		}
		else
		{
			ret = newNumber.ToString("F0");
		}
		return ret + String.Empty + signOfAmount;
	}
}
