// Stand-in for Silverlight's save dialog: it shows its filter on the console and reads the chosen file
// name from the console; an empty line, or none, is Cancel.
using System.IO;

namespace System.Windows.Controls
{
    public class SaveFileDialog
    {
        private string _fileName;

        public string DefaultExt { get; set; }
        public string Filter { get; set; }
        public int FilterIndex { get; set; }

        /// <summary>
        /// No user-initiated-call check, unlike Silverlight.
        /// </summary>
        public bool? ShowDialog()
        {
            Console.WriteLine("Save as " + Filter + ":");
            _fileName = Console.ReadLine();
            return !string.IsNullOrEmpty(_fileName);
        }

        public Stream OpenFile() => File.Create(_fileName);
    }
}
