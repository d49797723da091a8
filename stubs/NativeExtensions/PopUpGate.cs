// Stand-in for the native pop-up plug-in: a device dialog kept on show until the host answers it.
// A pop-up shown while another is on show waits and shows once the earlier one is answered.
using System;
using System.Collections.Generic;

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
        readonly Queue<Action> waiting = new Queue<Action>();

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
            if (waiting.Count > 0)
            {
                waiting.Dequeue()();
            }
            if (answered != null)
            {
                answered(result);
            }
        }

        void Show(string title, string message, string url, Action<PopUpResult> callback)
        {
            if (IsShowing)
            {
                waiting.Enqueue(() => Show(title, message, url, callback));
                return;
            }
            Title = title;
            Message = message;
            Url = url;
            this.callback = callback;
            IsShowing = true;
        }
    }
}
