/*
 * Wraps Unity PlayerPrefs keys as static properties so that game settings and win/loss statistics
 * persist between sessions. Each getter reads its key on every access and each setter writes it at
 * once, with no caching in this class.
 */
using UnityEngine;
using UnityEngine.UI;

public static class Locals
{
	/// <summary>
	/// The value is stored inverted. An unset key reads as 0, so a fresh install reports true.
	/// Assigning false writes 1, and assigning true writes 0 back.
	/// </summary>
	public static bool FirstGame
	{
		get
		{
			return PlayerPrefs.GetInt("FirstGame") == 0;
		}
		set
		{
			PlayerPrefs.SetInt("FirstGame", value?0:1);
		}
	}

	/// <summary>
	/// Reads 1 until a value is stored. Music below uses the same default.
	/// </summary>
	public static int Sound
	{
		get
		{
			return PlayerPrefs.GetInt("Sound", 1);
		}
		set
		{
			PlayerPrefs.SetInt("Sound", value);
		}
	}

	public static int Music
	{
		get
		{
			return PlayerPrefs.GetInt("Music", 1);
		}
		set
		{
			PlayerPrefs.SetInt("Music", value);
		}
	}

	/// <summary>
	/// The win and loss counters read 0 until a value is stored.
	/// </summary>
	public static int WinsByTreasure
	{
		get
		{
			return PlayerPrefs.GetInt("WinsByTreasure");
		}
		set
		{
			PlayerPrefs.SetInt("WinsByTreasure", value);
		}
	}

	public static int WinsByBomb
	{
		get
		{
			return PlayerPrefs.GetInt("WinsByBomb");
		}
		set
		{
			PlayerPrefs.SetInt("WinsByBomb", value);
		}
	}

	public static int LosesByTreasure
	{
		get
		{
			return PlayerPrefs.GetInt("LosesByTreasure");
		}
		set
		{
			PlayerPrefs.SetInt("LosesByTreasure", value);
		}
	}

	public static int LosesByBomb
	{
		get
		{
			return PlayerPrefs.GetInt("LosesByBomb");
		}
		set
		{
			PlayerPrefs.SetInt("LosesByBomb", value);
		}
	}

	/// <summary>
	/// Defaults to int.MaxValue, so any real result is smaller than the unset value. For example, a
	/// first win in 42 is less than 2147483647. Every Fastest property uses this default.
	/// </summary>
	public static int FastestWinTime
	{
		get
		{
			return PlayerPrefs.GetInt("FastestWinTime", int.MaxValue);
		}
		set
		{
			PlayerPrefs.SetInt("FastestWinTime", value);
		}
	}

	/// <summary>
	/// Slowest records default to 0, so any positive result is larger than the unset value.
	/// </summary>
	public static int SlowestWinTime
	{
		get
		{
			return PlayerPrefs.GetInt("SlowestWinTime");
		}
		set
		{
			PlayerPrefs.SetInt("SlowestWinTime", value);
		}
	}

	public static int FastestLoseTime
	{
		get
		{
			return PlayerPrefs.GetInt("FastestLoseTime", int.MaxValue);
		}
		set
		{
			PlayerPrefs.SetInt("FastestLoseTime", value);
		}
	}

	public static int SlowestLoseTime
	{
		get
		{
			return PlayerPrefs.GetInt("SlowestLoseTime");
		}
		set
		{
			PlayerPrefs.SetInt("SlowestLoseTime", value);
		}
	}

	public static int FastestWinMoves
	{
		get
		{
			return PlayerPrefs.GetInt("FastestWinMoves", int.MaxValue);
		}
		set
		{
			PlayerPrefs.SetInt("FastestWinMoves", value);
		}
	}

	public static int SlowestWinMoves
	{
		get
		{
			return PlayerPrefs.GetInt("SlowestWinMoves");
		}
		set
		{
			PlayerPrefs.SetInt("SlowestWinMoves", value);
		}
	}

	public static int FastestLoseMoves
	{
		get
		{
			return PlayerPrefs.GetInt("FastestLoseMoves", int.MaxValue);
		}
		set
		{
			PlayerPrefs.SetInt("FastestLoseMoves", value);
		}
	}

	public static int SlowestLoseMoves
	{
		get
		{
			return PlayerPrefs.GetInt("SlowestLoseMoves");
		}
		set
		{
			PlayerPrefs.SetInt("SlowestLoseMoves", value);
		}
	}
}
