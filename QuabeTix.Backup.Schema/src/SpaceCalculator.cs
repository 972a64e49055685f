/*
 * Holds storage-size figures for data binding: per-company, ADD and file sizes, a database count
 * and total, and grand totals. Each property raises PropertyChanged with its own name when set. No
 * total is computed here, so callers must assign totals themselves after changing inputs.
 */
using System;
using System.ComponentModel;

namespace QuabeTix.Backup.Schema
{
    public class SpaceCalculator : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Explicit starting values: one database, and zero for every size and total.
        /// </summary>
        public SpaceCalculator() {
            _companySize = 0;
            _aDDSize = 0;
            _dBNumber = 1;
            _dBTotal = 0;
            _fileSize = 0;
            _totalCompaniesSize = 0;
            _totalADDSize = 0;
            _totalFileSize = 0; 
            _totalSize = 0;
    }

        private decimal _companySize;
        public decimal CompanySize { get => _companySize;
            // The event fires on every assignment, even when the new value equals the old one, so
            // bound views refresh each time.
            set {
                _companySize = value;
                this.OnPropertyChanged("CompanySize");
            }
        }

        private decimal _aDDSize;
        public decimal ADDSize { get => _aDDSize;
            set {
                _aDDSize = value;
                this.OnPropertyChanged("ADDSize");
            }
        }
        private int _dBNumber;
        public int DBNumber {
            get => _dBNumber;
            set {
                _dBNumber = value;
                this.OnPropertyChanged("DBNumber");
            }
        }

        private decimal _dBTotal;
        public decimal DBTotal
        {
            get => _dBTotal;
            set
            {
                _dBTotal = value;
                this.OnPropertyChanged("DBTotal");
            }
        }

        private decimal _fileSize;
        public decimal FileSize
        {
            get => _fileSize;
            set
            {
                _fileSize = value;
                this.OnPropertyChanged("FileSize");
            }
        }

        private decimal _totalCompaniesSize;
        public decimal TotalCompaniesSize
        {
            get => _totalCompaniesSize;
            set
            {
                _totalCompaniesSize = value;
                this.OnPropertyChanged("TotalCompaniesSize");
            }
        }

        private decimal _totalADDSize;
        public decimal TotalADDSize
        {
            get => _totalADDSize;
            set
            {
                _totalADDSize = value;
                this.OnPropertyChanged("TotalADDSize");
            }
        }

        private decimal _totalFileSize;
        public decimal TotalFileSize
        {
            get => _totalFileSize;
            set
            {
                _totalFileSize = value;
                this.OnPropertyChanged("TotalFileSize");
            }
        }

        private decimal _totalSize;
        public decimal TotalSize
        {
            get => _totalSize;
            set
            {
                _totalSize = value;
                this.OnPropertyChanged("TotalSize");
            }
        }
        /// <summary>
        /// MemberwiseClone also copies the PropertyChanged delegate, so the clone notifies the same
        /// subscribers as the original until its handlers change.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the event into a local before the null check means a subscriber leaving on
        /// another thread cannot cause a null call between the check and the invoke.
        /// </summary>
        private void OnPropertyChanged(string info)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
