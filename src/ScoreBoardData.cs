/*
 * Stores a PlayerScores entry per player and turns match events into score updates. A death counts
 * against the victim and adds a kill for the floor's architect, a finish records a place, and a
 * surrender records -1. GetPlayers sorts all players ascending by the chosen measure, so callers
 * take the first entry for best place and the last for most deaths or kills.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class ScoreBoardData
{
	public enum ScoreSortOrder { FinishOrderMatch, FinishOrderRound, MostDeathsMatch, MostDeathsRound, MostKills, MostSurrenders};

	private Dictionary<NetworkPlayer, PlayerScores> scoreData = new Dictionary<NetworkPlayer, PlayerScores>();

	public void InitializeScore(List<NetworkPlayer> players) {
		// Replaces any earlier scores. Events may name only the players added here, because
		// lookups index scoreData directly and a missing key throws.
		scoreData.Clear();

		foreach(NetworkPlayer player in players) {
			PlayerScores newScore = new PlayerScores();
			scoreData.Add(player, newScore);
		}
	}

	public void AddDeath(NetworkPlayer deceasedPlayer, NetworkPlayer architect, int deathCause) {
		int deaths;
		// TryGetValue leaves deaths at 0 for the first death on a floor, so the count becomes 1.
		scoreData[deceasedPlayer].deathsPerMap.TryGetValue(architect, out deaths);
		scoreData[deceasedPlayer].deathsPerMap[architect] = deaths + 1;
		scoreData[architect].killCount++;
	}

	public void PlayerFinished(NetworkPlayer finishedPlayer, int position, NetworkPlayer architect) {
		int currentPosition;
		// A surrender sticks: a later finish on the same floor does not replace -1, but a recorded
		// place is overwritten.
		if(!scoreData[finishedPlayer].finishPositionPerMap.TryGetValue(architect, out currentPosition) || currentPosition != -1) {
			scoreData[finishedPlayer].finishPositionPerMap[architect] = position;
		}
	}

	public void PlayerSurrendered(NetworkPlayer surrenderingPlayer, NetworkPlayer architect) {
		scoreData[surrenderingPlayer].finishPositionPerMap[architect] = -1;
	}

	// Sort order: 
	// 0 - Place, all previous rounds
	// 1 - Place, current round
	// 2 - Deaths, All rounds
	// 3 - Deaths, Current round
	// 4 - Kills
	// 5 - Surrenders

	public List<NetworkPlayer> GetPlayers(ScoreSortOrder sortingOrder, NetworkPlayer roundArchitect) {
		List<NetworkPlayer> players = new List<NetworkPlayer>(scoreData.Keys);

		players.Sort(delegate(NetworkPlayer p1, NetworkPlayer p2) { return ComparePlayersWithSortingOrder(p1,p2, sortingOrder, roundArchitect);});
		return players;
	}

	public PlayerScores GetScoreForPlayer(NetworkPlayer player) {
		List<NetworkPlayer> players = new List<NetworkPlayer>(scoreData.Keys);
		if(!players.Contains(player)) {
			// Not a valid player
			return null;
		}

		return scoreData[player];
	}

	private int ComparePlayersWithSortingOrder(NetworkPlayer player1, NetworkPlayer player2, ScoreSortOrder sortingOrder, NetworkPlayer roundArchitect) {
		switch(sortingOrder) {
		case ScoreSortOrder.FinishOrderMatch:
		default:
		{
			// The penalty is the player count, so a surrender counts as last place, which is 4
			// with four players. Any unlisted order falls back to this match-wide sort.
			int surrenderPenalty = scoreData.Keys.Count;

			int score1 = scoreData[player1].GetTotalFinishScore(surrenderPenalty);
			int score2 = scoreData[player2].GetTotalFinishScore(surrenderPenalty);

			return score1.CompareTo(score2);
		}
		case ScoreSortOrder.FinishOrderRound:
		{
			// A player without a place on this floor scores -2 and sorts ahead of the finishers.
			int surrenderPenalty = scoreData.Keys.Count;

			int score1 = scoreData[player1].GetFinishScoreForRound(roundArchitect, surrenderPenalty);
			int score2 = scoreData[player2].GetFinishScoreForRound(roundArchitect, surrenderPenalty);

			return score1.CompareTo(score2);
		}
		case ScoreSortOrder.MostDeathsMatch:
		{
			int deaths1 = scoreData[player1].GetTotalNumberOfDeaths();
			int deaths2 = scoreData[player2].GetTotalNumberOfDeaths();

			return deaths1.CompareTo(deaths2);
		}
		case ScoreSortOrder.MostDeathsRound:
		{
			// Deaths are read only for the floor whose architect is given.
			int deaths1 = scoreData[player1].GetNumberOfDeathsForRound(roundArchitect);
			int deaths2 = scoreData[player2].GetNumberOfDeathsForRound(roundArchitect);

			return deaths1.CompareTo(deaths2);
		}
		case ScoreSortOrder.MostKills:
		{
			int kills1 = scoreData[player1].killCount;
			int kills2 = scoreData[player2].killCount;
			
			return kills1.CompareTo(kills2);
		}
		case ScoreSortOrder.MostSurrenders:
		{
			int surrenders1 = scoreData[player1].GetNumberOfSurrenders();
			int surrenders2 = scoreData[player2].GetNumberOfSurrenders();

			return surrenders1.CompareTo(surrenders2);
		}
		}
	}


}
