/*
 * Serializes a leaderboard entry to JSON text by hand. ToString builds the comma-separated field
 * list without braces, ToJson wraps that list in braces, and ToPost appends a final "hash" field
 * holding the given text as it is.
 */
namespace MainComponents
{
	/// <summary>
	/// Leaderboard record written as JSON by hand; quotes and backslashes in string values are escaped.
	/// </summary>
	public class LeaderboadData
	{
		public string userid { get; set; }
		public string name { get; set; }

		public int time { get; set; }
		public int score { get; set; }
		public int scoretime { get; set; }

		public int maxlevel { get; set; }
		public int checkpoints { get; set; }

		public string platform { get; set; }

		public string ToString()
		{
			return string.Format("\"userid\": \"{0}\", \"name\": \"{1}\", \"time\": {2}, \"score\": {3}, \"scoretime\": {4}, \"maxlevel\": {5}, \"checkpoints\": {6}, \"platform\": \"{7}\"",
				Escape(userid), Escape(name), time, score, scoretime, maxlevel, checkpoints, Escape(platform));
		}

		private static string Escape(string s)
		{
			// A null value stays null, and string.Format writes a null argument as empty text, so
			// the field comes out as an empty quoted string.
			return s == null ? s : s.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}

		public string ToJson()
		{
			return string.Format("{{ {0} }}", ToString());
		}

		public string ToPost(string hash)
		{
			return string.Format("{{ {0}, \"hash\": \"{1}\" }}", ToString(), hash);
		}
	}
}
