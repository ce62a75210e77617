/*
 * Holds the text items for an about box plus the location of a logo, each as a plain string. The
 * class has no change notification and no constructor, so every value stays null until assigned. A
 * view bound to it shows only what was set before it read the values, and later changes are not
 * pushed to it.
 */
namespace Sensor_Service_Software.Model
{
    /// <summary>
    /// A bare record with no validation: empty or null strings are stored and returned unchanged.
    /// </summary>
    public class AboutViewDataModel
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Developer;
        public string Developer
        {
            get { return _Developer; }
            set { _Developer = value; }
        }
        private string _Version;
        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }
        private string _Company;
        public string Company
        {
            get { return _Company; }
            set { _Company = value; }
        }
        private string _Copyright;
        public string Copyright
        {
            get { return _Copyright; }
            set { _Copyright = value; }
        }
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        private string _LogoLocation;
        public string LogoLocation
        {
            get { return _LogoLocation; }
            set { _LogoLocation = value; }
        }

    }
}
