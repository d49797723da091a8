/*
 * Runs a rate-the-app prompt and exit handling through PopUpGate dialogs. Each exit attempt, from
 * the Escape key or ProcessExitApp, raises a play counter stored in PlayerPrefs. When the counter
 * reaches NumberPlayDisplayRate, it resets to zero and shows the rate prompt, and a success answer
 * stores a rated flag that stops further counting. IsPopUpLater records whether the open rate
 * prompt came from the counter, which decides whether answering it quits. With PopUpConfirmOnExit
 * set, exits go through an OK/Cancel dialog instead of quitting directly.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;
using NativeExtensions.PopUp;
using NativeExtensions.Core;

namespace Assets.Scripts.Wind.Mono
{
    internal sealed class RateMyApp : MonoBehaviour
    {
        private const string NumberPlayKey = "RateNumber";
        private const string IsAppRated = "IsRating";

        #region PROPERTIES
        public bool PopUpRateOnExit;
        public bool PopUpConfirmOnExit;
        public string RateTitle = "Do you want to rate 5* for";
        public string RateMessage = "Thank for your support";
        public string Yes = "Yes";
        public string Later = "Remind, later";
        public string No = "No, thanks";
        public string ExitText = "Are you sure you want to exit?";
        public string ExitTitle = "Confirm Exit?";
        private float lastTime;
        public int NumberPlayDisplayRate = 3;
        private int NumberOfPlay;
        private bool IsPopUpLater = false;
        #endregion

        private void Awake()
        {
            // Starting at -2 lets the first GotoRate pass the two-second guard even while
            // Time.time is still near zero.
            lastTime = -2f;
        }

        #region START
        void Start()
        {
            NumberOfPlay = PlayerPrefs.GetInt(NumberPlayKey, 0);
        }
        #endregion

        #region RATE
        public void GotoRate()
        {
            // Calls within two seconds of the last accepted one are ignored, so repeated taps open
            // only one prompt.
            if (Time.time > (lastTime + 2f))
            {
                lastTime = Time.time;
                IsPopUpLater = false;
                ShowRatePopUp();
            }
        }

        private void ShowRatePopUp()
        {
            // The title is RateTitle joined directly to GameSetting.GameName, with nothing
            // inserted between them.
            Singleton<PopUpGate>.Instance.ShowRatePopUp(RateTitle + GameSetting.GameName, RateMessage, GameSetting.StoreAppUrl, onRatePopUpCallBack);
        }

        #endregion

        #region COUNT PLAY TIME

        /// <summary>
        /// Called on every exit attempt; counts only with PopUpRateOnExit set, and stops for good
        /// once the rated flag is stored.
        /// </summary>
        void CountPlayTime()
        {
            if (!PopUpRateOnExit || PlayerPrefs.GetInt(IsAppRated, 0) == 1)
                return;
            NumberOfPlay++;
            PlayerPrefs.SetInt(NumberPlayKey, NumberOfPlay);
            // The prompt shows only on an exact match. With NumberPlayDisplayRate 3 and a stored
            // count of 0, exits raise the count to 1, 2 and 3, and the third shows the prompt and
            // stores 0 again.
            if (NumberOfPlay == NumberPlayDisplayRate)
            {
                IsPopUpLater = true;
                NumberOfPlay = 0;
                PlayerPrefs.SetInt(NumberPlayKey, NumberOfPlay);
                ShowRatePopUp();
            }
        }

        private void SaveIsRating()
        {
            PlayerPrefs.SetInt(IsAppRated, 1);
            DontDestroyOnLoadSingleton<PlayerData>.Instance.Info.IsRating = true;
        }
        #endregion

        #region EXIT

        public void ExitConfirm()
        {
            Debug.Log("ExitConfirm");
            Singleton<PopUpGate>.Instance.ShowPopUpOk_Cancel(ExitTitle, ExitText, onExitPopUpCallBack);
        }

        void Update()
        {
            // On Android the back button arrives as Escape, so each back press counts as an exit
            // attempt.
            if (Input.GetKeyDown(KeyCode.Escape))
                ProcessExitApp();
        }

        public void ProcessExitApp()
        {
            // Cleared first, so only a prompt raised by CountPlayTime during this call sets it
            // back to true.
            IsPopUpLater = false;
            CountPlayTime();
            if (PopUpConfirmOnExit)
            {
                ExitConfirm();
                return;
            }
            // A rate prompt raised by this exit quits once it is answered.
            if (!IsPopUpLater)
                ExitApp();
        }

        #endregion

        #region CALLBACK
        /// <summary>
        /// Success stores the rated flag. Any other result quits only for a prompt raised by the
        /// counter when exit confirmation is off, because with confirmation on the exit dialog
        /// decides.
        /// </summary>
        public void onRatePopUpCallBack(PopUpGate.PopUpResult result)
        {
            if (result == PopUpGate.PopUpResult.Success)
            {
                Debug.Log("OnRated");
                SaveIsRating();
                // Only a prompt raised by the exit counter quits after rating; GotoRate and each
                // exit attempt clear this flag.
                if (IsPopUpLater)
                    ExitApp();
            }
            else if (IsPopUpLater && !PopUpConfirmOnExit)
                ExitApp();
        }

        public void onExitPopUpCallBack(PopUpGate.PopUpResult result)
        {
            // Only Success quits; any other result leaves the application running.
            if (result == PopUpGate.PopUpResult.Success)
            {
                Debug.Log("ExitApp");
                ExitApp();
            }
        }
        #endregion

        private void ExitApp()
        {
            Application.Quit();
        }
    }
}
