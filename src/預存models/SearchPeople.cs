namespace GARLALIO.預存models
{
    public class SearchPeople
    {
        public string username { get; set; }

        public string firstname { get; set; }

        public string lastname { get; set; }

        /// <summary>
        /// fullname is held alongside the name parts; nothing here keeps them in sync.
        /// </summary>
        public string fullname { get; set; }

        public int ID { get; set; }
    }
}
