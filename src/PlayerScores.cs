/*
 * Keeps one player's scores, with per-floor finish places and deaths keyed by the NetworkPlayer of
 * that floor's architect. A place of -1 marks a surrender and is replaced by the caller's penalty
 * when summed, and -2 means no place was recorded.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class PlayerScores {
	public int killCount;
	public int deathCount;
	public int finishPosition;

	public Dictionary<NetworkPlayer, int> finishPositionPerMap = new Dictionary<NetworkPlayer, int>();
	public Dictionary<NetworkPlayer, int> deathsPerMap = new Dictionary<NetworkPlayer, int>();

	public int GetTotalFinishScore(int surrenderPenalty) {
		if(finishPositionPerMap.Keys.Count == 0) {
			// The -2 sorts ahead of any real total. For example, places 1 and -1 with penalty 4
			// give 5.
			return -2;
		}

		int totalScore = 0;
		foreach(int score in finishPositionPerMap.Values) {
			if(score == -1) {
				totalScore += surrenderPenalty;
			} else {
				totalScore += score;
			}
		}
		return totalScore;
	}
	
	public int GetFinishScoreForRound(NetworkPlayer roundArchitect, int surrenderPenalty) {
		List<NetworkPlayer> networkPlayers = new List<NetworkPlayer>(finishPositionPerMap.Keys);
		
		if(!networkPlayers.Contains(roundArchitect)) {
			return -2;
		}

		int score = finishPositionPerMap[roundArchitect];
		if(score == -1) {
			return surrenderPenalty;
		} else {
			return score;
		}
	}

	public int GetTotalNumberOfDeaths() {
		int totalDeaths = 0;
		foreach(int score in deathsPerMap.Values) {
			totalDeaths += score;
		}
		return totalDeaths;
	}

	public int GetNumberOfDeathsForRound(NetworkPlayer roundArchitect) {
		List<NetworkPlayer> networkPlayers = new List<NetworkPlayer>(deathsPerMap.Keys);
		
		if(!networkPlayers.Contains(roundArchitect)) {
			// A floor with no recorded deaths counts as zero.
			return 0;
		}
		return deathsPerMap[roundArchitect];
	}

	public int GetNumberOfSurrenders() {
		int surrenders = 0;
		foreach(int score in finishPositionPerMap.Values) {
			if(score == -1) {
				surrenders += 1;
			}
		}
		return surrenders;
	}
}
