using System;
using System.ComponentModel;

namespace PelteDex.Mobile.Sync
{
    /// <summary>
    /// Event args for the files being copied
    /// </summary>
    public class FileCopiedEventArgs : EventArgs, INotifyPropertyChanged
    {
        /// <summary>
        /// The size of the file in bytes
        /// </summary>
        private long _fileSize;
        public long FileSize
        {
            get { return _fileSize; }
            set 
            { 
                if (_fileSize != value) 
                { 
                    _fileSize = value; 
                    OnPropertyChanged("FileSize"); 
                } 
            }
        }

        /// <summary>
        /// The full path to the newly created file
        /// </summary>
        private string _fullPath;
        public string FullPath
        {
            get { return _fullPath; }
            set
            {
                if (_fullPath != value)
                {
                    _fullPath = value;
                    OnPropertyChanged("FullPath"); 
                }
            }
        }

        /// <summary>
        /// The name of the copied file
        /// </summary>
        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set 
            { 
                if (_fileName != value) 
                { 
                    _fileName = value; 
                    OnPropertyChanged("FileName"); 
                } 
            }
        }

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
