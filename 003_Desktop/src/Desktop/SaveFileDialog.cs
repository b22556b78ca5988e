/*
 * Wraps an NSSavePanel that is configured once, in the constructor, with a title, a default file
 * name and the only extensions it accepts. GetFilePathAsync runs the panel modally on the main
 * thread and reports a cancelled panel as OperationCanceledException; otherwise it returns the
 * chosen path. SelectableItem is a separate name and selection holder whose text form is its name.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using AppKit;
using Foundation;
using LocalizationResources;

namespace Desktop
{
    public class SelectableItem
    {
        private string name;
        private bool isSelected;

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public bool GetIsSelected()
        {
            return isSelected;
        }

        public void SetIsSelected(bool value)
        {
            isSelected = value;
        }

        public override string ToString()
        {
            return this.GetName();
        }
    }

    public class SaveFileDialog
    {
        protected NSSavePanel GetPanel()
        {
            return panel;
        }

        protected void SetPanel(NSSavePanel value)
        {
            panel = value;
        }

        private NSSavePanel panel;
        public SaveFileDialog(string title, string fileName, params string[] fileTypeExtensions)
        {
            this.SetPanel(new NSSavePanel());
            this.GetPanel().AllowedFileTypes = fileTypeExtensions;
            this.GetPanel().AllowsOtherFileTypes = false;
            this.GetPanel().Title = title;
            this.GetPanel().NameFieldStringValue = fileName;
        }
        public async Task<string> GetFilePathAsync()
        {
            var tcs = new TaskCompletionSource<nint>();

            // RunModal is an AppKit call and must run on the main thread; the completion source
            // carries its response back to the awaiting caller.
            CloudConnectAppDelegate.Instance.InvokeOnMainThread(() =>
            {
                tcs.TrySetResult(this.GetPanel().RunModal());
            });
            var result = await tcs.Task;
            // AppKit's cancel response is 0, so a dismissed panel ends here.
            if (result == 0)
            {
                throw new OperationCanceledException();
            }
            // The panel's Url is set once the user confirms a file.
            return this.GetPanel().Url.Path;
        }
    }
}
