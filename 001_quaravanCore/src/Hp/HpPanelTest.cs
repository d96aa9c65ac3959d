/*
 * Drives automated UI tests against a device's control panel through an HpConnector. It logs out,
 * navigates to a login form and logs a test user in, then simulates screen presses, key presses
 * and JavaScript clicks on panel elements found by DOM id, with fixed sleeps between steps. Public
 * Test* methods wrap their run in TestStart and TestEnd, which share the static IsRunning flag: a
 * second TestStart while the flag is set throws. Each click first checks that its element exists
 * and throws ElementWithIdNotFoundException if it does not. The print, copy and scan tests call
 * TestLoginUsernamePassword with checkStartStop false, so the login runs inside their own
 * start/end wrapper and does not end it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.HpJob;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using OXPd.Service.Test;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace quaravan.Core.Hp
{
    public class HpPanelTest
    {
        /// <summary>
        /// Fixed test-user credentials. The username and password are typed on the panel keyboard
        /// by TypeString; the pin is how Login finds the user in the database.
        /// </summary>
        public const string TestUserUsername = "h.test";
        public const string TestUserPassword = "test";
        public const string TestUserPin = "1234";

        /// <summary>
        /// Can be replaced by UpdateDeviceAndHpConnector with a freshly loaded copy, so it should
        /// not be cached elsewhere across steps.
        /// </summary>
        private IDevice device;
        /// <summary>
        /// Rebuilt whenever the device is reloaded, so it always wraps the current device instance.
        /// </summary>
        private HpConnector hpConnector;

        /// <summary>
        /// Created in TestStart and read in TestEnd, so TestEnd needs a prior TestStart on the same
        /// instance.
        /// </summary>
        Stopwatch testStopwatch;

        /// <summary>
        /// Static, so it is shared by every instance. TestStart sets it, and TestEnd, the element
        /// check and the login/logout error paths clear it.
        /// </summary>
        private static bool IsRunning = false;
        /// <summary>
        /// Milliseconds (10 s) slept after each loop pass, but only when a test runs more than
        /// once.
        /// </summary>
        private static int WaitBetweenRetryTime = 10000;

        public HpPanelTest(IDevice device)
        {
            this.device = device;
            hpConnector = new HpConnector(device);
        }

        /// <summary>
        /// Reloads the device from the database by its Oid and builds a new connector for it, so
        /// later steps see the device's current stored state rather than the copy captured at
        /// construction. It does nothing when the device is null.
        /// </summary>
        private void UpdateDeviceAndHpConnector()
        {
            if(device != null)
            {
                device = DataBase.DeviceFactory.FindByOID(device.Oid);
                hpConnector = new HpConnector(device);
            }
        }

        /// <summary>
        /// Evaluates getElementById on the panel page and treats an empty result or the text "null"
        /// as a missing element. With stopIfNotExist true, a missing element clears IsRunning and
        /// throws, so false is only ever returned when the caller passes false, as the polling loop
        /// in TestLoginPin does.
        /// </summary>
        private bool CheckIfElementWithIdExists(string id, bool stopIfNotExist = true)
        {
            string elementInnerHTML = this.ExecuteJavaScript("document.getElementById('" + id + "');");

            if (stopIfNotExist)
            {
                if(String.IsNullOrEmpty(elementInnerHTML) || elementInnerHTML.Equals("null"))
                {
                    IsRunning = false;
                    throw new HpPanelTestException.ElementWithIdNotFoundException(id);
                }
            }

            return !(String.IsNullOrEmpty(elementInnerHTML) || elementInnerHTML == null || elementInnerHTML.Equals("null"));
        }

        /// <summary>
        /// Finds the test user by TestUserPin and opens a singleton session for the device. Only
        /// when a session was created does it trigger a remote login and reload the device. Any
        /// exception clears IsRunning and returns without rethrowing, so the caller carries on.
        /// </summary>
        private void Login()
        {
            try
            {
                IUser user = DataBase.UserFactory.FindByPin(TestUserPin);
                IEbxSession session = null;
                if (device != null && user != null)
                {
			session = DataBase.EbxSessionFactory.CreateHpSingletonSession(device, user);
                }

                if (session != null)
                {
                    hpConnector.RemoteLogin();
                    this.UpdateDeviceAndHpConnector();
                }
            }
            catch (Exception ex)
            {
                IsRunning = false;
                return;
            }
        }

        /// <summary>
        /// Reloads the device first so the logout acts on its current state. A failure clears
        /// IsRunning and is swallowed, which lets the Test* methods continue after a failed logout.
        /// </summary>
        private void Logout()
        {
            try
            {
                this.UpdateDeviceAndHpConnector();
                hpConnector.RemoteLogout();
            }
            catch (Exception ex)
            {
                IsRunning = false;
                return;
            }
        }

        /// <summary>
        /// Takes a screen capture from the panel and decodes it as a Bitmap only to read its pixel
        /// width and height. It is called on every app launch.
        /// </summary>
        private Size GetScreenSize()
        {
            Bitmap screenCapture = new Bitmap(new MemoryStream(hpConnector._testGetScreenCapture()));
            var width = screenCapture.Width;
            var height = screenCapture.Height;

            return (new Size(width, height));
        }

        private string ExecuteJavaScript(string script)
        {
            return (hpConnector._testExecuteJavaScript(script));
        }

        /// <summary>
        /// The click and the focus go to the first input inside the element, not to the element
        /// itself, so key presses sent afterwards land in that input.
        /// </summary>
        private void FocusInputElementWithId(string id)
        {
            this.CheckIfElementWithIdExists(id);

            ExecuteJavaScript("document.getElementById('" + id + "').querySelector('input').click();");
            ExecuteJavaScript("document.getElementById('" + id + "').querySelector('input').focus();");
        }

        private void ClickElementWithId(string id)
        {
            this.CheckIfElementWithIdExists(id);

            ExecuteJavaScript("document.getElementById('" + id + "').click();");
        }

        /// <summary>
        /// Coordinates are cast to ushort, so they must be in the range 0 to 65535.
        /// </summary>
        private void PressScreen(int x, int y)
        {
            hpConnector._testPressScreen((ushort)x, (ushort)y);
        }

        private void Scroll(EHpPanelTestScrollDirection scrollDirection, string elementId = "scroll_container", int range = 50)
        {
            hpConnector._testScroll(scrollDirection, elementId, range);
        }

        private void PressKey(KeyCode keyCode, bool isShiftPressed = false)
        {
            hpConnector._testPressKey(keyCode, isShiftPressed);
        }

        /// <summary>
        /// Maps each digit to its K0–K9 key. Any other character sends nothing but still waits 100
        /// ms. For example, "1234" presses K1, K2, K3 and K4 over about 400 ms.
        /// </summary>
        private void TypePin(string pin)
        {
            pin.ToCharArray().ToList().ForEach(c =>
            {
                switch (c)
                {
                    case '1':
                        PressKey(KeyCode.K1);
                        break;
                    case '2':
                        PressKey(KeyCode.K2);
                        break;
                    case '3':
                        PressKey(KeyCode.K3);
                        break;
                    case '4':
                        PressKey(KeyCode.K4);
                        break;
                    case '5':
                        PressKey(KeyCode.K5);
                        break;
                    case '6':
                        PressKey(KeyCode.K6);
                        break;
                    case '7':
                        PressKey(KeyCode.K7);
                        break;
                    case '8':
                        PressKey(KeyCode.K8);
                        break;
                    case '9':
                        PressKey(KeyCode.K9);
                        break;
                    case '0':
                        PressKey(KeyCode.K0);
                        break;
                    default:
                        break;
                }
                Thread.Sleep(100);
            });
        }

        /// <summary>
        /// Sends one key per character with a 100 ms wait after each. Only the lowercase letters
        /// a–z, the digits and '.' produce a key. Every other character, '/' included, sends
        /// nothing.
        /// </summary>
        private void TypeString(string str)
        {
            str.ToCharArray().ToList().ForEach(c =>
            {
                // True when ToUpper leaves the character unchanged, which holds for digits as well
                // as capitals: '1' gives true, 'h' gives false. The value is passed as the shift
                // flag.
                bool isUpper = (c.ToString().ToUpper().Equals(c.ToString())) ? true : false;
                switch (c)
                {
                    case '0':
                        PressKey(KeyCode.K0, isUpper);
                        break;
                    case '1':
                        PressKey(KeyCode.K1, isUpper);
                        break;
                    case '2':
                        PressKey(KeyCode.K2, isUpper);
                        break;
                    case '3':
                        PressKey(KeyCode.K3, isUpper);
                        break;
                    case '4':
                        PressKey(KeyCode.K4, isUpper);
                        break;
                    case '5':
                        PressKey(KeyCode.K5, isUpper);
                        break;
                    case '6':
                        PressKey(KeyCode.K6, isUpper);
                        break;
                    case '7':
                        PressKey(KeyCode.K7, isUpper);
                        break;
                    case '8':
                        PressKey(KeyCode.K8, isUpper);
                        break;
                    case '9':
                        PressKey(KeyCode.K9, isUpper);
                        break;
                    case 'a':
                        PressKey(KeyCode.A, isUpper);
                        break;
                    case 'b':
                        PressKey(KeyCode.B, isUpper);
                        break;
                    case 'c':
                        PressKey(KeyCode.C, isUpper);
                        break;
                    case 'd':
                        PressKey(KeyCode.D, isUpper);
                        break;
                    case 'e':
                        PressKey(KeyCode.E, isUpper);
                        break;
                    case 'f':
                        PressKey(KeyCode.F, isUpper);
                        break;
                    case 'g':
                        PressKey(KeyCode.G, isUpper);
                        break;
                    case 'h':
                        PressKey(KeyCode.H, isUpper);
                        break;
                    case 'i':
                        PressKey(KeyCode.I, isUpper);
                        break;
                    case 'j':
                        PressKey(KeyCode.J, isUpper);
                        break;
                    case 'k':
                        PressKey(KeyCode.K, isUpper);
                        break;
                    case 'l':
                        PressKey(KeyCode.L, isUpper);
                        break;
                    case 'm':
                        PressKey(KeyCode.M, isUpper);
                        break;
                    case 'n':
                        PressKey(KeyCode.N, isUpper);
                        break;
                    case 'o':
                        PressKey(KeyCode.O, isUpper);
                        break;
                    case 'p':
                        PressKey(KeyCode.P, isUpper);
                        break;
                    case 'q':
                        PressKey(KeyCode.Q, isUpper);
                        break;
                    case 'r':
                        PressKey(KeyCode.R, isUpper);
                        break;
                    case 's':
                        PressKey(KeyCode.S, isUpper);
                        break;
                    case 't':
                        PressKey(KeyCode.T, isUpper);
                        break;
                    case 'u':
                        PressKey(KeyCode.U, isUpper);
                        break;
                    case 'v':
                        PressKey(KeyCode.V, isUpper);
                        break;
                    case 'w':
                        PressKey(KeyCode.W, isUpper);
                        break;
                    case 'x':
                        PressKey(KeyCode.X, isUpper);
                        break;
                    case 'y':
                        PressKey(KeyCode.Y, isUpper);
                        break;
                    case 'z':
                        PressKey(KeyCode.Z, isUpper);
                        break;
                    case '.':
                        // The period is always sent without shift, whatever isUpper says.
                        PressKey(KeyCode.Period, false);
                        break;
                    case '/':
                        break;
                    default:
                        break;
                }
                Thread.Sleep(100);
            });
        }

        /// <summary>
        /// Confirms the numeric keypad, then waits 250 ms for the panel to react.
        /// </summary>
        private void NumericKeyboard_OK()
        {
            PressKey(KeyCode.KpdOk);
            Thread.Sleep(250);
        }

        /// <summary>
        /// Presses at one quarter of the screen width and half its height. On an 800×480 capture
        /// that is (200, 240). LaunchCopyApp uses (400, 240) and LaunchScanApp (600, 240).
        /// </summary>
        private void LaunchPrintApp()
        {
            var screenSize = GetScreenSize();
            var screenWidth = screenSize.Width;
            var screenHeight = screenSize.Height;

            PressScreen(screenWidth / 4, screenHeight / 2);
            Thread.Sleep(250);
        }

        private void LaunchCopyApp()
        {
            var screenSize = GetScreenSize();
            var screenWidth = screenSize.Width;
            var screenHeight = screenSize.Height;

            PressScreen((screenWidth / 4) * 2, screenHeight / 2);
            Thread.Sleep(250);
        }

        private void LaunchScanApp()
        {
            var screenSize = GetScreenSize();
            var screenWidth = screenSize.Width;
            var screenHeight = screenSize.Height;

            PressScreen((screenWidth / 4) * 3, screenHeight / 2);
            Thread.Sleep(250);
        }

        /// <summary>
        /// The stopwatch is replaced before the flag is checked, so even a rejected start resets
        /// this instance's timing. When a test is already running, the single static
        /// TestAlreadyRunningException instance is thrown.
        /// </summary>
        private void TestStart()
        {
            this.testStopwatch = new Stopwatch();
            this.testStopwatch.Start();

            if (!IsRunning)
            {
                IsRunning = true;
                Logger.Test().Info("HpPanelTest started ...");
            }
            else
            {
                throw HpPanelTestException.TestAlreadyRunningException;
            }
        }

        /// <summary>
        /// Logs out before clearing the flag, then logs the elapsed milliseconds and returns the
        /// same text to the caller.
        /// </summary>
        private string TestEnd()
        {
            this.Logout();

            IsRunning = false;

            var response = "HpPanelTest finished after " + this.testStopwatch.ElapsedMilliseconds.ToString() + " ms";

            Logger.Test().Info(response);

            return response;
        }


        /// <summary>
        /// Nested containers for the DOM ids the tests look up. Each struct only carries a static
        /// Id string and is never instantiated.
        /// </summary>
        private abstract class Screen
        {
            public abstract class Credentials
            {
                public abstract class CardLogin
                {
                    public struct LoginWithoutCardButton
                    {
                        public static string Id = "cardForm_loginWithoutCardButton";
                    }
                }

                public abstract class UsernamePasswordLogin
                {
                    public struct UsernameInput
                    {
                        public static readonly string Id = "usernameTextBox";
                    }

                    public struct PasswordInput
                    {
                        public static readonly string Id = "passwordTextBox";
                    }

                    public struct DoLoginButton
                    {
                        public static readonly string Id = "credentials_login_userAndPassword";
                    }

                    public struct ChangeLoginType_SwitchToPinButton
                    {
                        public static readonly string Id = "switchToPinForm";
                    }
                }

                public static class PinLogin
                {
                    public struct DoLoginButton
                    {
                        public static string Id = "credentials_login_pin";
                    }

                    public struct ChangeLoginType_SwitchToUserPasswordButton
                    {
                        public static string Id = "switchToUsernameForm";
                    }
                }
            }

            public abstract class Print
            {
                public struct JobDetailsButton
                {
                    public static readonly string Id = "bw_checkbox";
                }

                public struct ColorModeGrayCheckbox
                {
                    public static readonly string Id = "bw_checkbox";
                }

                public struct PrintButton
                {
                    public static readonly string Id = "printJobs_buttonPrint";
                }
            }

            public abstract class Copy
            {
                public struct ColorModeOption
                {
                    public static readonly string Id = "ColorMode";
                }

                public struct ColorModeColor
                {
                    public static readonly string Id = "Color";
                }

                public struct ColorModeGray
                {
                    public static readonly string Id = "Gray";
                }

                public struct SidesOption
                {
                    public static readonly string Id = "SideMode";
                }

                public struct ImageAdjustmentOption
                {
                    public static readonly string Id = "ImageAdjustment";
                }

                public struct ReduceEnlargeOption
                {
                    public static readonly string Id = "ReduceEnlargeSettings";
                }

                public struct CopyButton
                {
                    public static readonly string Id = "button_copy";
                }
            }

            public abstract class Scan
            {
                public struct ScanTypeMailButton
                {
                    public static readonly string Id = "button_scan_to_email";
                }

                public struct ScanTypeSmbButton
                {
                    public static readonly string Id = "button_scan_to_smb";
                }

                public struct SmbPasswordInput
                {
                    public static readonly string Id = "smbPassInput";
                }

                public struct SmbPasswordCheckbox
                {
                    public static readonly string Id = "smbPassCheckbox";
                }

                public struct FileTypeAndResolutionOption
                {
                    public static readonly string Id = "FileTypeAndResolution";
                }

                public struct FileTypePdf
                {
                    public static readonly string Id = "Pdf";
                }

                public struct FileTypeJpeg
                {
                    public static readonly string Id = "Jpeg";
                }

                public struct ColorModeOption
                {
                    public static readonly string Id = "ColorMode";
                }

                public struct ColorModeColor
                {
                    public static readonly string Id = "Color";
                }

                public struct ColorModeGray
                {
                    public static readonly string Id = "Gray";
                }

                public struct PlexModeOption
                {
                    public static readonly string Id = "PlexMode";
                }

                public struct PlexModeOneSided
                {
                    public static readonly string Id = "Simplex";
                }

                public struct PlexModeTwoSided
                {
                    public static readonly string Id = "Duplex";
                }

                public struct ScanButton
                {
                    public static readonly string Id = "button_scan";
                }
            }
        }

        /// <summary>
        /// TestAlreadyRunningException is one static instance that is reused for every throw.
        /// Missing elements get a fresh ElementWithIdNotFoundException whose message is the
        /// prefixed id.
        /// </summary>
        public class HpPanelTestException : Exception
        {
            public static HpPanelTestException TestAlreadyRunningException = new HpPanelTestException("TestAlreadyRunning");

            public class ElementWithIdNotFoundException : HpPanelTestException
            {
                public ElementWithIdNotFoundException(string message) : base("ElementWithIdNotFoundException: " + message)
                {
                }
            }

            public HpPanelTestException(string message) : base(message) { }
        }




        /// <summary>
        /// Runs the pin login the given number of times. A repeat of zero or less is raised to 1
        /// and a negative pin to 0. Because the pin is an int, leading zeros are not typed: 0123
        /// arrives as 123, so "123" is entered.
        /// </summary>
        public string TestLoginPin(int repeat, int userPin, bool checkStartStop = true)
        {
            Logger.Test().Info("HpPanelTest: TestLoginPin");

            // Check and correct input variables
            if (repeat <= 0)
            {
                repeat = 1;
            }
            if (userPin < 0)
            {
                userPin = 0;
            }

            if (checkStartStop)
            {
                this.TestStart();
            }

            for (int i = 0; i < repeat; i++)
            {
                // Reloads the device on every pass so the login-method setting read below is
                // current.
                this.UpdateDeviceAndHpConnector();

                Thread.Sleep(500);

                this.Logout();

                // Polls for the pin login button after the logout. The check uses the value before
                // decrement, so entries with retry 10 down to 1 each wait 1 s and look once (10
                // looks, logged as 9 to 0). On the eleventh entry, retry is 0, so IsRunning is
                // cleared and ElementWithIdNotFoundException is thrown.
                int retry = 10;
                do
                {
                    if (retry-- <= 0)
                    {
                        IsRunning = false;
                        throw new HpPanelTestException.ElementWithIdNotFoundException(Screen.Credentials.PinLogin.DoLoginButton.Id);
                    }
                    Logger.Test().Info("Check if element exists [remainingTries:" + retry.ToString() + "]");
                    Thread.Sleep(1000);
                } while (!this.CheckIfElementWithIdExists(Screen.Credentials.PinLogin.DoLoginButton.Id, false));

                // Moves from the device's preferred login screen to the pin form. Card goes
                // through "login without card", username/password through the switch-to-pin
                // button, and pin needs nothing. Any other value throws
                // ArgumentOutOfRangeException.
                switch (device.HpOrNull.LoginMethodPrio)
                {
                    case EHpPanelLoginMethod.Card:
                        ClickElementWithId(Screen.Credentials.CardLogin.LoginWithoutCardButton.Id);
                        Thread.Sleep(500);
                        break;
                    case EHpPanelLoginMethod.UsernamePassword:
                        ClickElementWithId(Screen.Credentials.UsernamePasswordLogin.ChangeLoginType_SwitchToPinButton.Id);
                        Thread.Sleep(500);
                        break;
                    case EHpPanelLoginMethod.Pin:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // The pin is typed, confirmed with the keypad OK key, and then the login button is
                // clicked, with 500 ms pauses so the panel can keep up.
                this.TypePin(userPin.ToString());
                Thread.Sleep(500);
                this.NumericKeyboard_OK();
                Thread.Sleep(500);
                ClickElementWithId(Screen.Credentials.PinLogin.DoLoginButton.Id);

                // The long wait also runs after the last pass when repeat is above 1, adding 10 s
                // before TestEnd.
                if (repeat > 1)
                {
                    Thread.Sleep(WaitBetweenRetryTime);
                }
            }

            // When nested inside another test, it returns an empty string and leaves the session
            // logged in and IsRunning set for the outer test.
            if (!checkStartStop)
            {
                return "";
            }

            return this.TestEnd();
        }

        /// <summary>
        /// Unlike TestLoginPin, repeat is not clamped: zero or less runs no passes, though the
        /// start/end wrapper still runs when checkStartStop is true.
        /// </summary>
        public string TestLoginUsernamePassword(int repeat = 1, bool checkStartStop = true)
        {
            Logger.Test().Info("HpPanelTest: TestLoginUsernamePassword");

            if (checkStartStop)
            {
                this.TestStart();
            }

            for (int i = 0; i < repeat; i++)
            {
                Thread.Sleep(500);

                this.Logout();

                // Gives the panel a fixed 7 s to show its login screen after logout. Nothing is
                // polled here, so if the screen is slower, the next ClickElementWithId throws.
                Thread.Sleep(7000);

                // Moves to the username/password form. From card login it goes through "login
                // without card" and then the switch from pin, and from pin login it uses only the
                // switch.
                switch (device.HpOrNull.LoginMethodPrio)
                {
                    case EHpPanelLoginMethod.Card:
                        ClickElementWithId(Screen.Credentials.CardLogin.LoginWithoutCardButton.Id);
                        Thread.Sleep(500);
                        ClickElementWithId(Screen.Credentials.PinLogin.ChangeLoginType_SwitchToUserPasswordButton.Id);
                        Thread.Sleep(500);
                        break;
                    case EHpPanelLoginMethod.Pin:
                        ClickElementWithId(Screen.Credentials.PinLogin.ChangeLoginType_SwitchToUserPasswordButton.Id);
                        Thread.Sleep(500);
                        break;
                    case EHpPanelLoginMethod.UsernamePassword:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Each input is clicked and focused before typing so the key presses go into it.
                // The username is entered first, then the password, and then the login button is
                // clicked.
                FocusInputElementWithId(Screen.Credentials.UsernamePasswordLogin.UsernameInput.Id);
                Thread.Sleep(250);
                TypeString(TestUserUsername);
                Thread.Sleep(250);
                FocusInputElementWithId(Screen.Credentials.UsernamePasswordLogin.PasswordInput.Id);
                Thread.Sleep(250);
                TypeString(TestUserPassword);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Credentials.UsernamePasswordLogin.DoLoginButton.Id);

                if (repeat > 1)
                {
                    Thread.Sleep(WaitBetweenRetryTime);
                }
            }

            if (!checkStartStop)
            {
                return "";
            }

            return this.TestEnd();
        }

        /// <summary>
        /// Each pass logs in through the username/password flow, waits 10 s, presses the print app
        /// position and waits 5 s. It then clicks the colour, sides, image-adjustment and
        /// reduce/enlarge options and the copy button by their Screen.Copy ids. There is no wait
        /// between passes beyond the final 3 s.
        /// </summary>
        public string TestPrint(int repeat = 1, bool checkStartStop = true)
        {
            Logger.Test().Info("HpPanelTest: TestPrint");

            if (checkStartStop)
            {
                this.TestStart();
            }

            for (int i = 0; i < repeat; i++)
            {
                this.TestLoginUsernamePassword(1, false);

                Thread.Sleep(10000);
                this.LaunchPrintApp();
                Thread.Sleep(5000);

                ClickElementWithId(Screen.Copy.ColorModeOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Copy.SidesOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Copy.ImageAdjustmentOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Copy.ReduceEnlargeOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Copy.CopyButton.Id);

                Thread.Sleep(3000);
            }

            if (!checkStartStop)
            {
                return "";
            }

            return this.TestEnd();
        }

        /// <summary>
        /// Same login and launch sequence as TestPrint, but it presses the copy app position. After
        /// the copy button, it sends Cancel three times, 500 ms apart, to back out of the app
        /// before the next pass.
        /// </summary>
        public string TestCopy(int repeat = 1, bool checkStartStop = true)
        {
            Logger.Test().Info("HpPanelTest: TestCopy");

            if (checkStartStop)
            {
                this.TestStart();
            }

            for (int i = 0; i < repeat; i++)
            {
                this.TestLoginUsernamePassword(1, false);

                Thread.Sleep(10000);
                this.LaunchCopyApp();
                Thread.Sleep(5000);

                ClickElementWithId(Screen.Copy.ColorModeOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Copy.SidesOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Copy.ImageAdjustmentOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Copy.ReduceEnlargeOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Copy.CopyButton.Id);

                Thread.Sleep(3000);

                PressKey(KeyCode.Cancel);
                Thread.Sleep(500);
                PressKey(KeyCode.Cancel);
                Thread.Sleep(500);
                PressKey(KeyCode.Cancel);
                Thread.Sleep(500);
            }

            if (!checkStartStop)
            {
                return "";
            }

            return this.TestEnd();
        }

        /// <summary>
        /// Each pass logs in, launches the scan app and picks the email destination, waiting 1 s
        /// for that screen. It then clicks the file type, colour and plex options and starts the
        /// scan.
        /// </summary>
        public string TestScanToMail(int repeat = 1, bool checkStartStop = true)
        {
            Logger.Test().Info("HpPanelTest: TestCopy");

            if (checkStartStop)
            {
                this.TestStart();
            }

            for (int i = 0; i < repeat; i++)
            {
                this.TestLoginUsernamePassword(1, false);

                Thread.Sleep(10000);
                this.LaunchScanApp();
                Thread.Sleep(5000);

                ClickElementWithId(Screen.Scan.ScanTypeMailButton.Id);
                Thread.Sleep(1000);
                ClickElementWithId(Screen.Scan.FileTypeAndResolutionOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Scan.ColorModeOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Scan.PlexModeOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Scan.ScanButton.Id);
                Thread.Sleep(1000);
            }

            if (!checkStartStop)
            {
                return "";
            }

            return this.TestEnd();
        }

        /// <summary>
        /// Like TestScanToMail, but it picks the SMB destination. Before scanning it clicks the SMB
        /// password checkbox twice, focuses the password input and types the test user's password.
        /// </summary>
        public string TestScanToSmb(int repeat = 1, bool checkStartStop = true)
        {
            Logger.Test().Info("HpPanelTest: TestCopy");

            if (checkStartStop)
            {
                this.TestStart();
            }

            for (int i = 0; i < repeat; i++)
            {
                this.TestLoginUsernamePassword(1, false);

                Thread.Sleep(10000);
                this.LaunchScanApp();
                Thread.Sleep(5000);

                ClickElementWithId(Screen.Scan.ScanTypeSmbButton.Id);
                Thread.Sleep(1000);
                ClickElementWithId(Screen.Scan.FileTypeAndResolutionOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Scan.ColorModeOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Scan.PlexModeOption.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Scan.SmbPasswordCheckbox.Id);
                Thread.Sleep(250);
                ClickElementWithId(Screen.Scan.SmbPasswordCheckbox.Id);
                Thread.Sleep(250);
                FocusInputElementWithId(Screen.Scan.SmbPasswordInput.Id);
                Thread.Sleep(250);
                this.TypeString(TestUserPassword);
                Thread.Sleep(1000);
                ClickElementWithId(Screen.Scan.ScanButton.Id);
                Thread.Sleep(1000);
            }

            if (!checkStartStop)
            {
                return "";
            }

            return this.TestEnd();
        }
    }
}
