/*
 * Checks ScoreBoardData's scoring rules directly on three players. The constructor runs again for
 * each test and registers Ann, Bob and Cid. The last argument of the finish, surrender and death
 * calls names the round.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Order = ScoreBoardData.ScoreSortOrder;

/// <summary>The score rules of ScoreBoardData and PlayerScores.</summary>
public class ScoreTests {
	static readonly NetworkPlayer ann = new NetworkPlayer(0), bob = new NetworkPlayer(1), cid = new NetworkPlayer(2);
	readonly ScoreBoardData board = new ScoreBoardData();

	public ScoreTests() { board.InitializeScore(new List<NetworkPlayer> { ann, bob, cid }); }

	[Fact]
	public void FinishOrdersPutTheFastestFirstAndASurrenderBehindEveryFinisher() {
		board.PlayerFinished(bob, 1, ann);
		board.PlayerSurrendered(ann, ann);
		board.PlayerFinished(cid, 2, ann);
		Assert.Equal(new[] { bob, cid, ann }, board.GetPlayers(Order.FinishOrderRound, ann));
		// Ann surrendered, so she ranks behind both finishers, and with three players her finish
		// score for the round is 3.
		Assert.Equal(3, board.GetScoreForPlayer(ann).GetFinishScoreForRound(ann, 3));

		board.PlayerFinished(ann, 1, bob);
		board.PlayerFinished(bob, 2, bob);
		board.PlayerFinished(cid, 3, bob);
		Assert.Equal(new[] { bob, ann, cid }, board.GetPlayers(Order.FinishOrderMatch, ann));
		Assert.Equal(new[] { ann, bob, cid }, board.GetPlayers(Order.FinishOrderRound, bob));
		// Bob has no result recorded for Cid's round, and his score for it is -2; a fresh
		// PlayerScores also totals -2.
		Assert.Equal(-2, board.GetScoreForPlayer(bob).GetFinishScoreForRound(cid, 3));
		Assert.Equal(-2, new PlayerScores().GetTotalFinishScore(3));
	}

	[Fact]
	public void AFinishAfterASurrenderStaysASurrender() {
		board.PlayerSurrendered(bob, ann);
		board.PlayerFinished(bob, 1, ann);
		// A later finish does not replace the -1 stored by the surrender.
		Assert.Equal(-1, board.GetScoreForPlayer(bob).finishPositionPerMap[ann]);
		Assert.Equal(1, board.GetScoreForPlayer(bob).GetNumberOfSurrenders());
		Assert.Equal(bob, board.GetPlayers(Order.MostSurrenders, ann)[2]);
		// A player who was never registered gives null.
		Assert.Null(board.GetScoreForPlayer(new NetworkPlayer(9)));
	}

	[Fact]
	public void DeathsCountPerRoundAndAsKillsOfTheArchitect() {
		board.AddDeath(bob, ann, 6);
		board.AddDeath(bob, ann, 6);
		board.AddDeath(cid, ann, 6);
		board.AddDeath(cid, bob, 7);
		board.AddDeath(cid, bob, 7);
		PlayerScores scores = board.GetScoreForPlayer(cid);
		// Cid died once in Ann's round and twice in Bob's, three times in all. The three deaths in
		// Ann's round count as her kills.
		Assert.Equal(1, scores.GetNumberOfDeathsForRound(ann));
		Assert.Equal(2, scores.GetNumberOfDeathsForRound(bob));
		Assert.Equal(0, scores.GetNumberOfDeathsForRound(cid));
		Assert.Equal(3, scores.GetTotalNumberOfDeaths());
		// In each of these orders the player with the highest count sits at index 2, the last of
		// three.
		Assert.Equal(bob, board.GetPlayers(Order.MostDeathsRound, ann)[2]);
		Assert.Equal(cid, board.GetPlayers(Order.MostDeathsMatch, ann)[2]);
		Assert.Equal(ann, board.GetPlayers(Order.MostKills, ann)[2]);
		Assert.Equal(3, board.GetScoreForPlayer(ann).killCount);
	}
}
