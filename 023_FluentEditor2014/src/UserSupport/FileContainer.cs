/*
 * Shows one recoverable file as a control with its name, its original path and its last-write
 * text. When the path lies under AutoRecovery's directory for unsaved documents, "Unsaved
 * document" is shown instead of the path. The original and temporary paths are kept for callers,
 * Clone builds a new control from the same three strings, and equality compares both paths.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace FluentEditor2015.UserSupport
{
    /// <summary>
    /// Interaction logic for FileContainer.xaml
    /// </summary>
    public partial class FileContainer : UserControl,ICloneable,IEquatable<FileContainer>
    {
        private string date;

        private string _originalFilePath;

        private string _tempFilePath;

        public FileContainer(string originalFilePath, string tempFilePath, string lastwrite)
        {
            InitializeComponent();

            this.FileName.Text = System.IO.Path.GetFileName(originalFilePath);
            _originalFilePath = originalFilePath;
            _tempFilePath = tempFilePath;

            FilePath.Text = _originalFilePath.StartsWith(AutoRecovery.TmpDirectoryForUnsavedDoc) ? "Unsaved document" : _originalFilePath;
            LastWrite.Text += lastwrite;
            // date starts as null, and concatenating with null gives just lastwrite, so Clone
            // passes the same text on.
            date += lastwrite;
        }

        public string OriginalFilePath
        {
            get
            {
                return _originalFilePath;
            }
        }

        public string TempFilePath
        {
            get
            {
                return _tempFilePath;
            }
        }

        public object Clone()
        {
            return new FileContainer(_originalFilePath, _tempFilePath, date);
        }


        public bool Equals(FileContainer other)
        {
            if ((object)other == null)
            {
                return false;
            }


            // string.Equals is ordinal and case-sensitive here, so paths that differ only in
            // letter case count as different.
            if (OriginalFilePath.Equals(other.OriginalFilePath) && TempFilePath.Equals(other.TempFilePath))
            {
                return true;
            }

            return false;
        }
    }
}
