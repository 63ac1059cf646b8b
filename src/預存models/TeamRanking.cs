/*
 * Plain data holder for five integer counts: login, artifact, received, forum and mail.
 */
namespace GARLALIO.預存models
{
    public class TeamRanking
    {
        public int login { get; set; }

        public int artifact { get; set; }

        public int received { get; set; }

        public int forum { get; set; }

        public int mail { get; set; }

    }
}
