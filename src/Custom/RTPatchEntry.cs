/*
 * Plain holder for a company, product name, version, URL and executable path, exposed as get and
 * set properties with no checks.
 */
using System;

namespace FTM.Custom
{
    public class RTPatchEntry
    {
        private string _company;
        private string _prodName;
        private string _version;
        private string _url;
        private string _exePath;

        public string Company { get { return _company; } set { _company = value; } }
        public string ProductName { get { return _prodName; } set { _prodName = value; } }
        public string Version { get { return _version; } set { _version = value; } }
        public string URL { get { return _url; } set { _url = value; } }
        public string ExecutablePath { get { return _exePath; } set { _exePath = value; } }
    }
}
