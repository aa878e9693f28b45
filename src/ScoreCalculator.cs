using UnityEngine;

/// <summary>
/// Points and medal progress of a level's result. Points: time up to 15000, deaths up to 10000,
/// 1600 per prize and 5000 per medal of bonus, so the 14 levels with their 19 prizes top out at
/// 14 × 40000 + 19 × 1600 = 590400, the most the leaderboard takes. Progress: each of time,
/// deaths and prizes gives 0 to 3 bar units; a medal at 3, 6 and 9.
/// Time takes (par, time) while ProgressTime takes (time, par), as their callers pass them.
/// </summary>
public static class ScoreCalculator {
	const int MAX_TIME = 15000;
	const int MAX_DEATHS = 10000;
	const int PER_DEATH = 1000;
	const int PER_PRIZE = 1600;
	const int PER_BONUS = 5000;
	const float MAX_PROGRESS = 3f;

	/// <summary>
	/// Full points within par, compared in whole seconds as everywhere else (30.9 meets a par of
	/// 30); over par the points fall as par/time, so twice the par gives half. No time saved
	/// (float.MaxValue) gives 0.
	/// </summary>
	public static int Time(float par, float time) {
		if (Mathf.Floor(time) <= Mathf.Floor(par)) {
			return MAX_TIME;
		}
		return (int)(MAX_TIME * (par / time));
	}

	/// <summary>
	/// Whole seconds under par, 0 when over it.
	/// </summary>
	public static int TimeBonus(float par, float time) {
		return (int)Mathf.Max(0f, Mathf.Floor(par) - Mathf.Floor(time));
	}

	/// <summary>
	/// 10000 without deaths, 1000 less for each one, so ten or more give 0. No count saved
	/// (int.MaxValue) gives 0.
	/// </summary>
	public static int Deaths(int deaths) {
		return MAX_DEATHS - Mathf.Clamp(deaths, 0, MAX_DEATHS / PER_DEATH) * PER_DEATH;
	}

	public static int Prizes(int picked, int total) {
		return picked * PER_PRIZE;
	}

	/// <summary>
	/// bonus is the medal count (0 to 3) that EndLevel saves.
	/// </summary>
	public static int Bonus(int bonus) {
		return bonus * PER_BONUS;
	}

	public static float ProgressTime(float time, float par) {
		return MAX_PROGRESS * Time(par, time) / MAX_TIME;
	}

	public static float ProgressDeaths(int deaths) {
		return MAX_PROGRESS * Deaths(deaths) / MAX_DEATHS;
	}

	/// <summary>
	/// A level without prizes has none to miss, so it gives the full 3.
	/// </summary>
	public static float ProgressItems(int picked, int total) {
		if (total <= 0) {
			return MAX_PROGRESS;
		}
		return MAX_PROGRESS * Mathf.Clamp01((float)picked / total);
	}
}
