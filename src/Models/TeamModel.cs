/*
 * A bindable row for team rankings. teamID, teamName and COCPoint are plain properties that send
 * no notification. The rank id, Title and the five activity counts raise change notification
 * through the inherited SetProperty.
 */
namespace GARLALIO.Models
{
    public class TeamModel : HelloModel
    {
        public int teamID { get; set; }
        public string teamName { get; set; }
        public int COCPoint { get; set; }

        private int rank;
        /// <summary>
        /// id is stored in the private field rank.
        /// </summary>
        public int id
        {
            get { return rank; }
            set { SetProperty(ref rank, value); }
        }

        private string title;
        /// <summary>
        /// Declared new, so it hides any inherited Title; code holding this object through a
        /// base-class reference does not reach this field.
        /// </summary>
        public new string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        private int login;
        public int Login
        {
            get { return login; }
            set { SetProperty(ref login, value); }
        }

        private int artifact;
        public int Artifact
        {
            get { return artifact; }
            set { SetProperty(ref artifact, value); }
        }

        private int received;
        public int Received
        {
            get { return received; }
            set { SetProperty(ref received, value); }
        }

        private int forum;
        public int Forum
        {
            get { return forum; }
            set { SetProperty(ref forum, value); }
        }

        private int mail;
        public int Mail
        {
            get { return mail; }
            set { SetProperty(ref mail, value); }
        }
    }
}
