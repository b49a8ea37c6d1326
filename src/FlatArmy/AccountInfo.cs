/*
 * Account fields shown for a player, with the rating turning Elo into a ladder step and that
 * step's league, division and icon.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class AccountInfo
    {
        public AccountInfo()
        {
            Nickname = string.Empty;
            Rating = new RatingInfo();
        }

        public int Id { get; set; }
        public int Level { get; set; }
        public string Nickname { get; set; }
        public RatingInfo Rating { get; set; }
        public int Place { get; set; }
    }

    /// <summary>
    /// The ladder splits Elo 0 to Constants.maxElo into equal steps, one per ladder score, in
    /// ladder order; an Elo past the end stays on the last.
    /// </summary>
    public class RatingInfo
    {
        public RatingInfo()
        {
            Elo = 0f;
        }

        public ProtectedFloat Elo { get; set; }

        public LadderScore Ladder {
            get
            {
                // With no StuffManager or no ladder scores, the rating has no step: League and
                // Division read 0 and Icon reads null.
                var ladder = StuffManager.Instance == null ? null : StuffManager.Instance.LadderScores;
                if (ladder == null || ladder.Count == 0)
                {
                    return null;
                }
                // For example, if Constants.maxElo were 3000 and there were 10 scores, each step
                // would span 300, so an Elo of 1250 gives index 4. A negative index clamps to 0.
                int index = Mathf.FloorToInt(Elo / (Constants.maxElo / ladder.Count));
                return ladder[Mathf.Clamp(index, 0, ladder.Count - 1)];
            }
        }

        public int League {
            // League, Division and Icon each recompute the step on every read.
            get { return Ladder == null ? 0 : Ladder.League; }
        }

        public int Division {
            get { return Ladder == null ? 0 : Ladder.Division; }
        }

        public Sprite Icon {
            get { return Ladder == null ? null : Ladder.Icon; }
        }

        public string EloFormated {
            get { return Elo.ToString("0"); }
        }
    }
}
