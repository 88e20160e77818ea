// Stand-in for Silverlight's message box: it shows its text on the console.
namespace System.Windows
{
    public static class MessageBox
    {
        /// <summary>
        /// Returns no MessageBoxResult, unlike Silverlight.
        /// </summary>
        public static void Show(string messageText) => Console.WriteLine("MessageBox: " + messageText);
    }
}
