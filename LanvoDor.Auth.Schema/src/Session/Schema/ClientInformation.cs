/*
 * Describes the client behind a session: host IP, host name, browser, a site code and a nested
 * geographical location of country, region and city. Every property is a plain get and set over a
 * private field. The constructor creates an empty location, so the nested object is non-null until
 * a caller replaces it.
 */
namespace LanvoDor.Session.Schema
{
    public class ClientInformation {
    
        private string _hostIP;
        private string _hostName;
        private string _browser;
        private string _siteCodeField;
        private GeographicalLocation _geographicalLocation;

        public ClientInformation()
        {
            // Without this, reading geographicalLocationField.countryField on a new instance would
            // throw NullReferenceException; assigning null later brings that back.
            this._geographicalLocation = new GeographicalLocation();
        }

        public string siteCodeField
        {
            get
            {
                return _siteCodeField;
            }
            set
            {
                _siteCodeField = value;
            }
        }

        public string hostIPField
        {
            get
            {
                return this._hostIP;
            }
            set
            {
                this._hostIP = value;
            }
        }

        public string hostNameField
        {
            get
            {
                return this._hostName;
            }
            set
            {
                this._hostName = value;
            }
        }

        public string browserField
        {
            get
            {
                return this._browser;
            }
            set
            {
                this._browser = value;
            }
        }

        /// <summary>
        /// The setter accepts null, replacing the instance the constructor made.
        /// </summary>
        public GeographicalLocation geographicalLocationField
        {
            get
            {
                return this._geographicalLocation;
            }
            set
            {
                this._geographicalLocation = value;
            }
        }
    }

    /// <summary>
    /// Has no constructor of its own, so all three strings start null.
    /// </summary>
    public class GeographicalLocation
    {
        private string _country;

        private string _region;

        private string _city;

        public string countryField
        {
            get
            {
                return _country;
            }
            set
            {
                _country = value;
            }
        }

        public string regionField
        {
            get
            {
                return _region;
            }
            set
            {
                _region = value;
            }
        }

        public string cityField
        {
            get
            {
                return _city;
            }
            set
            {
                _city = value;
            }
        }
    }
}
