/*
 * Holds one login notice built from a string-keyed dictionary. The id, title and content keys are
 * required, and a missing one makes the dictionary indexer throw KeyNotFoundException. The other
 * fields are read only when their key is present.
 */
namespace GameLib
{
    using System.Collections.Generic;

    public class LoginNotice
    {
        public string content;
        public string id;
        public string imgUrl;
        public int hotLv;
        public string isTopShow;
        public int sortIndex;
        public string title;
        public string webUrl;

        public LoginNotice(Dictionary<string, object> data)
        {
            this.id = data["id"].ToString();
            this.title = data["title"].ToString();
            this.content = data["content"].ToString();
            if (data.ContainsKey("imgUrl"))
            {
                this.imgUrl = data["imgUrl"].ToString();
            }
            if (data.ContainsKey("webUrl"))
            {
                this.webUrl = data["webUrl"].ToString();
            }
            if (data.ContainsKey("hot"))
            {
                // A value that does not parse leaves hotLv at 0, e.g. "abc" gives 0, because
                // TryParse sets its out argument to 0 on failure.
                int.TryParse(data["hot"].ToString(), out this.hotLv);
            }
            if (data.ContainsKey("top"))
            {
                this.isTopShow = data["top"].ToString();
            }
            if (data.ContainsKey("sort"))
            {
                int.TryParse(data["sort"].ToString(), out this.sortIndex);
            }
        }

        /// <summary>
        /// Leaves every field at its default, null or 0.
        /// </summary>
        public LoginNotice()
        {
        }
    }
}
