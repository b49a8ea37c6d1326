/*
 * Team data parsed from server XML. Load fills scalar fields, resolves the current and next ladder
 * league from the loaded Elo, and rebuilds the member list ranked by Elo. PlaceOrder ranks a list
 * of teams the same way. Ladder lookups depend on StuffManager.Instance.LadderScores being
 * populated before Load runs.
 */
namespace DalriVex.FlatArmy {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    public class TeamInfo {
        /// <summary>
        /// The numeric values match the integer read from the join_type element.
        /// </summary>
        public enum JoinTypeEnum {
            any = 0,
            invite = 1,
            closed = 2
        }

        public TeamInfo() {
            Name = string.Empty;
            Rating = new RatingInfo();
            MinimumRating = new LadderScore();
            Members = new List<AccountInfo>();
        }

        public bool IsShowed { get; set; }

        public int OwnerId { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// An Id of 0 marks an empty team slot.
        /// </summary>
        public bool Exist { get { return Id != 0; } }

        public int Place { get; set; }

        public string Name { get; set; }

        public RatingInfo Rating { get; set; }

        public int Badge { get; set; }

        public string Description { get; set; }

        public DateTime Created { get; set; }

        public int Games { get; set; }

        public int Wins { get; set; }

        public LadderScore MinimumRating { get; set; }

        public LadderScore CurrentLeague { get; set; }

        public LadderScore NextLeague { get; set; }

        public JoinTypeEnum JoinType { get; set; }

        public List<AccountInfo> Members { get; set; }

        public void Load(XmlNode node) {
            Id = node.GetChildInt("id");
            OwnerId = node.GetChildInt("owner_id");
            Name = node.GetChildStr("name");
            Description = node.GetChildStr("description");
            Games = node.GetChildInt("lifetime_games");
            Wins = node.GetChildInt("lifetime_wins");

            // The constructor already assigns a LadderScore, so this fallback to the first ladder
            // entry applies only when MinimumRating was set to null later.
            if (MinimumRating == null) {
                MinimumRating = StuffManager.Instance.LadderScores.First();
            }

            JoinType = (JoinTypeEnum)node.GetChildInt("join_type");
            Badge = node.GetChildInt("badge");
            Rating.Elo = node.GetChildFloat("elo");
            // Rating.Elo is assigned first because this lookup matches on Rating.League and
            // Rating.Division. NextLeague is the ladder entry one Index higher and keeps its old
            // value when no current league matches.
            CurrentLeague = StuffManager.Instance.LadderScores.FirstOrDefault(o => o.League == Rating.League && o.Division == Rating.Division);
            if (CurrentLeague != null) {
                NextLeague = StuffManager.Instance.LadderScores.FirstOrDefault(o => o.Index == CurrentLeague.Index + 1);
            }

            // A date that fails to parse leaves Created unchanged. A parsed date is converted to
            // local time.
            if (DateTime.TryParse(node.GetChildStr("created"), out var created)) {
                Created = created.ToLocalTime();
            }

            // Without a members element the existing list is kept as is. Otherwise it is rebuilt,
            // and members missing from the XML are dropped.
            if (node["members"] != null) {
                var temp = new List<AccountInfo>();
                foreach (XmlNode item in node["members"]) {
                    var memberId = item.GetAttrInt("id");
                    // Existing AccountInfo objects are reused by id, so references held elsewhere
                    // keep receiving updates.
                    var tmpMember = Members.FirstOrDefault(o => o.Id == memberId);
                    if (tmpMember == null) {
                        tmpMember = new AccountInfo { Id = memberId };
                    }
                    tmpMember.Nickname = item.InnerText;
                    tmpMember.Rating.Elo = item.GetAttrFloat("elo");
                    temp.Add(tmpMember);
                }
                // Members are sorted by Elo, highest first, and assigned places 1, 2, 3 in that
                // order.
                Members = new List<AccountInfo>(temp.OrderByDescending(o => (float)o.Rating.Elo));
                for (var i = 0; i < Members.Count; i++) {
                    Members[i].Place = i + 1;
                }
            }
        }

        public static List<TeamInfo> PlaceOrder(List<TeamInfo> list) {
            var place = 1;
            // The Elo ordering replaces the Id ordering as the primary sort. OrderBy is stable, so
            // teams with equal Elo keep descending-Id order, e.g. ids 7 and 3 at Elo 1500 rank 7
            // first.
            var totalRating = from o in list.OrderByDescending(o => o.Id)
                              orderby (float)o.Rating.Elo
                              descending
                              select o;

            foreach (var account in totalRating) {
                account.Place = place++;
            }
            // The query is enumerated again here. Place is not a sort key, so the order matches
            // the places just assigned.
            return totalRating.ToList();
        }
    }
}
