// Stand-in for the native pop-up plug-in: a device dialog kept on show until the host answers it.
using System;

namespace NativeExtensions.PopUp
{
    public class PopUpGate
    {
        public enum PopUpResult
        {
            Success,
            Cancel
        }

        Action<PopUpResult> callback;

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string Url { get; private set; }
        public bool IsShowing { get; private set; }

        public void ShowRatePopUp(string title, string message, string url, Action<PopUpResult> callback)
        {
            Show(title, message, url, callback);
        }

        public void ShowPopUpOk_Cancel(string title, string message, Action<PopUpResult> callback)
        {
            Show(title, message, null, callback);
        }

        public void Answer(PopUpResult result)
        {
            if (!IsShowing)
            {
                return;
            }
            Action<PopUpResult> answered = callback;
            callback = null;
            Title = null;
            Message = null;
            Url = null;
            IsShowing = false;
            if (answered != null)
            {
                answered(result);
            }
        }

        void Show(string title, string message, string url, Action<PopUpResult> callback)
        {
            Title = title;
            Message = message;
            Url = url;
            this.callback = callback;
            IsShowing = true;
        }
    }
}
