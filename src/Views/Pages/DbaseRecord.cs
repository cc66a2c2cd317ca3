namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// One row of the dBASE hotel route table, as DbaseLoader reads it.
    /// </summary>
    public class DbaseRecord
    {
        public int Route { get; set; }
        public string Name { get; set; }
        public string AROff { get; set; }
        public string CompLimit { get; set; }
        public string CompDisc { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
    }
}
