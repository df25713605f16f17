/*
 * Builds a bug report in a fixed sequence and sends it: SendReport shows a loading overlay and
 * starts GenerateBugReport, which collects user input, the active ventilator mode and parameters,
 * patient values, device and patient event logs, and system info as key/value rows. Those rows go
 * through CreateCSVDataFile into a new timestamped folder under the persistent data path, and
 * TakeScreenshot then adds five PNGs to that folder. OnSendEmailThroughWebClient zips the folder
 * and posts it to a web form. Its result travels back through callbacks to SendReport, which
 * restores the time scale. SendEmail is a separate route that fetches the receiver address in two
 * requests and then sends over SMTP; it shares the headers and receiverAddress fields with
 * GetUUIDFromFileAt and OnMessageSent.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Text;
using System.ComponentModel;
using SimpleJSON;
using TMPro;

/*
 * This class handles the creation of the bug report.
 */
public class BugReport : MonoBehaviour
{
    /* UI containers */
    [SerializeField] CanvasGroup cgr_bugReport;
    /// <summary>
    /// Loading overlay, faded in by SendReport before the report coroutine starts and faded out by
    /// its callback on both success and failure.
    /// </summary>
    [SerializeField] CanvasGroup cgr_loading;
    /// <summary>
    /// Thank-you panel, shown only on a successful send; within this class only HideThankYou fades
    /// it out again.
    /// </summary>
    [SerializeField] CanvasGroup cgr_thankYou;

    /* UI displays */
    [SerializeField] InputField if_email;
    [SerializeField] InputField if_intended;
    [SerializeField] InputField if_actual;
    [SerializeField] InputField if_comments;
    /// <summary>
    /// Grows with every LogPatientEvent call, and nothing in this class removes entries, so each
    /// report lists all patient events logged since this component was created.
    /// </summary>
    private List<PatientEvent> list_patientEvents = new List<PatientEvent>();

    /// <summary>
    /// Shared fade time for every show and hide here except CloseWindow, which uses a near-instant
    /// 0.01 s fade.
    /// </summary>
    [SerializeField] float f_fadeDuration = 0.35f;

    /// <summary>
    /// Each entry re-checks its layouts whenever the window opens, so the input fields lay out
    /// correctly after being cleared.
    /// </summary>
    [SerializeField]
    List<RefreshLayout> list_refreshLayouts = new List<RefreshLayout>();

    /* Useful constants */
    const string STR_HEADER = @"";

    /* CurrentScenario */
    string str_currentScenario = "";

    //EMAIL VALUES
    string receiverAddress = "";
    /// <summary>
    /// Shared request headers: SendEmail clears this and adds the authorization value, and
    /// GetUUIDFromFileAt reuses it so its request carries the same authorization.
    /// </summary>
    Dictionary<string, string> headers = new Dictionary<string, string>();

    //---------------------BASIC FUNCTIONALITY METHODS-----------------------------
    #region BUG-REPORT

    /*
     * This function displays or hides the 'Bug Report' window.
     */
    public void DisplayBugReportWindow(bool display)
    {
        if (display)
        {
            // Time scale goes to 0 while the window is open; HideWindow and CloseWindow leave it
            // at 0, and only SendReport's callback sets it back to 1.
            EventSystemExtension.TriggerChangeTimeScale(0);
            Utils.FadeTargetCanvasGroup_SmootherStep(cgr_bugReport,
                f_fadeDuration, 1f, true, true, true);
            // Empties the inputs on every open so text from an earlier report never carries over.
            ClearFields();

            //Refresh the layouts whenever this window is opened.
            foreach(var r in list_refreshLayouts)
            {
                r.CheckForLayouts();
            }
        }
        else HideWindow();
    }

    /*
     * This function hides the 'Bug Report' window.
     */
   public void HideWindow()
    {
        // Fades the window out without clearing the inputs, which lets SendReport hide the dialog
        // first and still read the typed values in GenerateBugReport.
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_bugReport,
            f_fadeDuration, 0f, false, false, true);
    }

    /*
     * This function hides the 'Bug Report' window.
     */
    public void CloseWindow()
    {
        // Closes almost instantly and clears the inputs, discarding whatever the user typed.
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_bugReport,
            0.01f, 0f, false, false, true);
        ClearFields();
    }

    public void LogPatientEvent(string content)
    {
        // Timestamp is kept to the minute, so two events in the same minute share a timestamp and
        // keep their insertion order.
        PatientEvent eventText = new PatientEvent(
            Utils.GetCurrentDateString("yyyy-MM-dd HH:mm"), content);
        list_patientEvents.Add(eventText);
    }

    public void LogPatientScenarioEvent(string scenarioName)
    {
        // Remembered so the report's "Scenario" row shows the latest scenario, and also logged as
        // an ordinary patient event.
        str_currentScenario = scenarioName;
        LogPatientEvent("Scenario was changed to: " + scenarioName);
    }

    //SEND REPORT        
    public void SendReport()
    {
        // Loading is shown and the dialog hidden before the coroutine starts, so the overlay
        // covers the several seconds of fixed waits inside the report chain.
        DisplayLoading();

        HideWindow(); //Hide the dialog

        //Generate the report
        StartCoroutine(GenerateBugReport((value) => {
            // The bool is the send result from OnSendEmailThroughWebClient; both branches hide the
            // loading overlay and restore time scale 1, but only success shows the thank-you
            // panel.
            if (value)
            {
                Debug.Log("Successfully Generated Bug Report");
                HideLoading();
                DisplayThankYou();

                EventSystemExtension.TriggerChangeTimeScale(1);
            }
            else
            {
                Debug.LogError("ERROR");
                HideLoading();
                EventSystemExtension.TriggerChangeTimeScale(1);
            }
        }));
    }

    /// <summary>
    /// Rows are gathered in display order into one list; section titles start with "•" and empty
    /// key/value pairs act as blank separator lines. The list is then split into key and value
    /// columns, so row order here is the order in the output.
    /// </summary>
    public IEnumerator GenerateBugReport(Action<bool> toReturn)
    {
        List<KeyValuePair<string, string>> info = new List<KeyValuePair<string, string>>();
        Debug.LogWarning("BUG REPORT 1");
        //USER INPUT AREA:
        info.Add(new KeyValuePair<string, string>("•USER INPUT", STR_HEADER));
        string email = if_email.text;
        string iBehaviour = if_intended.text;
        string aBehaviour = if_actual.text;
        string comments = if_comments.text;
        info.Add(new KeyValuePair<string, string>("User Email", email));
        info.Add(new KeyValuePair<string, string>("User Intended Behaviour", iBehaviour));
        info.Add(new KeyValuePair<string, string>("User Actual Behaviour", aBehaviour));
        info.Add(new KeyValuePair<string, string>("User Comments", comments));
        info.Add(new KeyValuePair<string, string>("", ""));


        //Modes Area:
        info.Add(new KeyValuePair<string, string>("•CURRENT MODE", STR_HEADER));
        string modeName = VentilatorLogic.Instance.activeModeName;
        info.Add(new KeyValuePair<string, string>("Current Mode", modeName));
        info.Add(new KeyValuePair<string, string>("", ""));

        //Ventilator Parameters:   
        info.Add(new KeyValuePair<string, string>("•CURRENT VALUES", STR_HEADER));

        // Every integer from 0 to 77 is cast to a ModeControlID and looked up; IDs that return
        // null are skipped, so the number of parameter rows depends on which parameters exist.
        for (int i = 0; i < 78; i++)
        {
            try
            { 
                ControlledParameter param = VentilatorLogic.Instance.parameterLogic.GetParam((VentBackend.ModeControlID)i);
                if(param != null)
                {
                    info.Add(new KeyValuePair<string, string>(
                    param.Name, param.GetCurrentValueString()));
                }
            }
            catch(Exception err)
            {
                throw err;
            }
        }
        Debug.LogWarning("BUG REPORT 2");
        info.Add(new KeyValuePair<string, string>("", ""));

        //Patient Values
        info.Add(new KeyValuePair<string, string>("•CURRENT PATIENT VALUES", STR_HEADER));
        info.Add(new KeyValuePair<string, string>("Scenario", str_currentScenario));
        // Any gender value other than 0 is reported as "Female".
        info.Add(new KeyValuePair<string, string>("Gender", (VentilatorLogic.Instance.parameterLogic.GetGender().Equals(0)
            ? "Male"
            : "Female")));
        // The "0" format rounds to a whole number, so 172.6 cm is written as "173".
        info.Add(new KeyValuePair<string, string>("Height (cm)",
            VentilatorLogic.Instance.parameterLogic.getPatientHeightCM().ToString("0")));
        // These three rows read named custom settings from the patient model and print them with
        // the default float formatting.
        info.Add(new KeyValuePair<string, string>("Resistance",
            VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat("r_mech").ToString()));
        info.Add(new KeyValuePair<string, string>("Compliance",
            VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat("frc_mod").ToString()));
        info.Add(new KeyValuePair<string, string>("Metabolic Rate",
            VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat("xm").ToString()));
        // A PatientActivitySwitch must be present in the scene, because FindObjectOfType returns
        // null otherwise and reading CurrentStatus would throw.
        string activityStatus = FindObjectOfType<PatientActivitySwitch>().CurrentStatus;
        info.Add(new KeyValuePair<string, string>("Patient Activity", activityStatus));

        
        Debug.LogWarning("BUG REPORT 2.1");
        info.Add(new KeyValuePair<string, string>("", ""));

        //Events Logs        
        info.Add(new KeyValuePair<string, string>("•EVENTS", STR_HEADER));
        // Each device log entry becomes one row: the timestamp as key and "type: content" as
        // value.
        foreach (var text in FindObjectOfType<DeviceEventLogManager>().List_AllEventTexts)
        {
            info.Add(new KeyValuePair<string, string>(
                text.str_timeStamp,
                text.str_type + ": " + text.str_content));
        }

        //Modified patient Events Logs        
        Debug.LogWarning("BUG REPORT 3");
        info.Add(new KeyValuePair<string, string>("", ""));
        info.Add(new KeyValuePair<string, string>("•PATIENT EVENTS", STR_HEADER));
        // Patient events follow the same pattern, with the minute-precision timestamp as key.
        foreach (var text in list_patientEvents)
        {
            info.Add(new KeyValuePair<string, string>(
                text.timestamp,
                text.content));
        }
        Debug.LogWarning("BUG REPORT 3.1");

        //system info rows
        info.Add(new KeyValuePair<string, string>("", ""));
        info.Add(new KeyValuePair<string, string>("•SYSTEM INFO", STR_HEADER));
        info.Add(new KeyValuePair<string, string>("Device OS",
            SystemInfo.operatingSystem));
        info.Add(new KeyValuePair<string, string>("Device Name",
            SystemInfo.deviceName));
        info.Add(new KeyValuePair<string, string>("Device ID",
            SystemInfo.deviceUniqueIdentifier));
        info.Add(new KeyValuePair<string, string>("Device Type",
            SystemInfo.deviceType.ToString()));
        info.Add(new KeyValuePair<string, string>("Device Model",
            SystemInfo.deviceModel));
        // Unity reports -1 when the battery level is unknown, so anything not above 0 shows "N/A";
        // a level of 0.5 becomes "50".
        info.Add(new KeyValuePair<string, string>("Battery Level (%)",
            SystemInfo.batteryLevel > 0 ? (SystemInfo.batteryLevel * 100).ToString() : "N/A"));
        info.Add(new KeyValuePair<string, string>("Battery Status",
            SystemInfo.batteryStatus.ToString()));
        info.Add(new KeyValuePair<string, string>("GPU Name",
            SystemInfo.graphicsDeviceName));
        info.Add(new KeyValuePair<string, string>("GPU ID",
            SystemInfo.graphicsDeviceID.ToString()));
        info.Add(new KeyValuePair<string, string>("GPU Type",
            SystemInfo.graphicsDeviceType.ToString()));
        info.Add(new KeyValuePair<string, string>("GPU Memory Size (Mb)",
            SystemInfo.graphicsMemorySize.ToString()));
        info.Add(new KeyValuePair<string, string>("Processor Count",
            SystemInfo.processorCount.ToString()));
        info.Add(new KeyValuePair<string, string>("Processor Frequency (MHz)",
            SystemInfo.processorFrequency.ToString()));
        info.Add(new KeyValuePair<string, string>("Processor Type",
            SystemInfo.processorType));
        info.Add(new KeyValuePair<string, string>("System Memory Size (Mb)",
            SystemInfo.systemMemorySize.ToString()));


        // Keys and values are split into parallel lists in the same order, which CreateCSVDataFile
        // pairs back up by index.
        List<string> keys = new List<string>();
        List<string> values = new List<string>();
        //Creating the file data
        foreach (KeyValuePair<string, string> line in info)
        {
            // Tabs are removed because the tab is the column delimiter, and a tab typed into a
            // comment would otherwise add an extra column to that row.
            keys.Add(line.Key.Replace("\t",""));
            values.Add(line.Value.Replace("\t",""));
        }
        Debug.LogWarning("BUG REPORT 4");

        //Then we create a custom csv file with the logged info
        string dirPath = "";
        // Waits for the whole CSV coroutine, including its trailing 2 s pause. The callback sets
        // dirPath to the new folder, and the screenshots and zip below all depend on that path.
        yield return StartCoroutine(CreateCSVDataFile((value) => {
            if (!string.IsNullOrEmpty(value))
            {
                dirPath = value;
            }
            else
            {
                Debug.LogError("DirPath not found");
            }
        }, keys, values));

        //display the debug console before taking screenshots
        ApplicationManager.Instance.DisplayDebugConsole(true);
        yield return new WaitForSecondsRealtime(0.15f); //give the console time to show before the screenshot

        //Take 5 screenshots that we'll send along;
        Debug.LogWarning("BUG REPORT 5");
        // First capture is taken while the debug console is shown, then the console is hidden
        // again.
        yield return StartCoroutine(
            TakeScreenshot(Path.Combine(dirPath, "screenshot.png")));
        Debug.LogWarning("BUG REPORT 6");
        ApplicationManager.Instance.DisplayDebugConsole(false);

        // Opens monitoring windows 1 to 4 one at a time, waiting 0.35 s real time for each to
        // appear before saving it as monitoring1.png through monitoring4.png.
        for (int i = 1; i < 5; i++)
        {            
            
            ApplicationManager.Instance.DisplayMonitoringWindow(true, i);
            yield return new WaitForSecondsRealtime(0.35f);
            yield return StartCoroutine(
                TakeScreenshot(Path.Combine(dirPath, "monitoring" + i + ".png")));
        }

        Debug.LogWarning("BUG REPORT 7");


        // Index 0 is passed alongside false to close the monitoring view after the last capture.
        ApplicationManager.Instance.DisplayMonitoringWindow(false, 0);
        string body = "The user " + MANAGER_UserManagement.Instance.CurrentUser.UserName +
            " has submitted a bug report on: " +
            DateTime.Now.ToLongDateString() + " - " + DateTime.Now.ToShortTimeString() + ". See attached files.";
        bool sent = false;
        // Posts the zipped folder through the web form; the callback copies the success flag into
        // sent, which is handed to toReturn after a further 2 s wait.
        yield return StartCoroutine(OnSendEmailThroughWebClient((value) => {
            sent = value.Key;
            if (value.Key)
            {
                Debug.LogWarning("SUCCESS: " + value.Value);
            }
            else
            {
                Debug.LogError("FAILED: " + value.Value);
            }
        }, "QUASAVEL-C6 simulator", "[BUG REPORT]", dirPath));
        Debug.LogWarning("BUG REPORT 8");

        yield return new WaitForSecondsRealtime(2);
        toReturn(sent);
        Debug.LogWarning("BUG REPORT 9");
        yield return null;
    }

    /// <summary>
    /// Its parameters match SendCompletedEventHandler, as SendEmail expects for its callBack.
    /// UserState is the token string that SendEmail passed to SendAsync, and a cancelled send is
    /// logged before the error check runs.
    /// </summary>
    public void OnMessageSent(object sender, AsyncCompletedEventArgs e)
    {
        string token = (string)e.UserState;

        if (e.Cancelled)
        {
            Debug.LogWarning("CANCELLED: " + token);
        }
        if (e.Error != null)
        {
            Debug.LogError("ERROR: " + token + ", => " + e.Error);
        }
        else
        {
            Debug.LogWarning("SUCCESS: The email was sent to: " + receiverAddress);
        }
    }
    #endregion

    //---------------------BASIC FUNCTIONALITY COROUTINES-----------------------------


    /*
     * TAKING SCREENSHOTS
     * */
    public IEnumerator TakeScreenshot(Action<bool> toReturn)
    {
        yield return null;
    }
    /// <summary>
    /// Uses the same fade parameters as opening the report window, so the overlay fades in over
    /// f_fadeDuration.
    /// </summary>
    public void DisplayLoading()
    {
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_loading,
            f_fadeDuration, 1f, true, true, true);
    }

    public void HideLoading()
    {
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_loading,
            f_fadeDuration, 0f, false, false, true);
    }

    public void DisplayThankYou()
    {
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_thankYou,
            f_fadeDuration, 1f, true, true, true);
    }

    /// <summary>
    /// Mirror of DisplayThankYou with a target alpha of 0.
    /// </summary>
    public void HideThankYou()
    {
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_thankYou,
            f_fadeDuration, 0f, false, false, true);
    }
    /// <summary>
    /// Only the four text inputs are reset; the patient event list and the current scenario are
    /// left untouched.
    /// </summary>
    private void ClearFields()
    {
        if_email.text = "";
        if_intended.text = "";
        if_actual.text = "";
        if_comments.text = "";
    }


    /*
     * This function creates the csv containing the simulator log, and the logic used.
     * It is called by GenerateBugReport().
     * It passes the directory holding the csv to the callback.
     * 
     * @param dirPathToReturn: callback receiving the directory path of the csv
     * */    
    public IEnumerator CreateCSVDataFile(Action<string> dirPathToReturn, List<string> headers, List<string> data)
    {
        // Each row is written as key, tab, value on its own line, so a key "Current Mode" with
        // value "A" becomes "Current Mode\tA". The data list must hold at least as many entries as
        // the headers list, because it is indexed by the headers count.
        StringBuilder sb = new StringBuilder();

        string delimiter = "\t";

        for (int i = 0; i < headers.Count; i++)
        {
            sb.AppendLine(headers[i] + delimiter + data[i]);
        }

        // Each report gets its own folder named after the current epoch string under "Bug
        // Reports", which keeps reports from overwriting each other unless two share the same
        // epoch string.
        string path = Path.Combine(Application.persistentDataPath, Path.Combine("Bug Reports", Utils.GetEpochAsString()));
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        yield return new WaitForSecondsRealtime(0.25f);
        string filePath = Path.Combine(path, "BugReport.csv");
        
        // If the CSV already exists it is overwritten at once. Otherwise CreateNewFile is started
        // without being awaited, and it writes the content about 1 s later.
        if (File.Exists(filePath))
        {
            StreamWriter writer = File.CreateText(filePath);
            // WriteLine on the builder writes its full text plus one more line break after the
            // last row.
            writer.WriteLine(sb);
            writer.Close();
        }
        else
        {
            StartCoroutine(CreateNewFile((value) => {
                if (value)
                {
                    StreamWriter writer = File.CreateText(filePath);
                    writer.WriteLine(sb);
                    writer.Close();
                }
            }, filePath));
        }
        // The folder path is returned before a delayed write may have finished. The 2 s wait that
        // follows covers CreateNewFile's 1 s delay, so the CSV exists before the caller goes on to
        // zip the folder.
        dirPathToReturn(path);

        yield return new WaitForSecondsRealtime(2);
        yield return null;
    }


    //because File.Create is not instant:
    private IEnumerator CreateNewFile(Action<bool> value, string filePath)
    {
        // Dispose releases the handle right away so File.CreateText can open the same path in the
        // callback.
        File.Create(filePath).Dispose();
        if (File.Exists(filePath))
        {
            // Waits 1 s of real time before letting the caller write, so writing does not start as
            // soon as the file appears.
            yield return new WaitForSecondsRealtime(1);
            value(true);
        }
        else
        {
            value(false);
        }
        yield return null;
    }

    /// <summary>
    /// Draws one frame of Camera.main into an off-screen texture sized to the current screen
    /// resolution, reads it into a Texture2D, and saves it as PNG at filePath, replacing any
    /// existing file.
    /// </summary>
    private IEnumerator TakeScreenshot(string filePath)
    {
        int width = Screen.currentResolution.width;
        int height = Screen.currentResolution.height;


        RenderTexture renderTexture = new RenderTexture(width, height,
            24);
        Camera camera = Camera.main.GetComponent<Camera>();
        camera.targetTexture = renderTexture;
        
        
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24,
            false);
        
        camera.Render();

        
        RenderTexture.active = renderTexture;
        // ReadPixels copies from RenderTexture.active, which is why the render texture is made
        // active just before this and reset to null right after.
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        // Clearing targetTexture returns the camera to drawing on screen; leaving it set would
        // keep later frames off the display.
        camera.targetTexture = null;
        RenderTexture.active = null;

        byte[] bytes = screenShot.EncodeToPNG();
        
        // Both textures are destroyed on every call because a single report takes five captures,
        // and they would otherwise accumulate.
        Destroy(screenShot);

        File.WriteAllBytes(filePath, bytes);
        Debug.Log("Took screenshot to: " + filePath);
        renderTexture.DiscardContents();
        Destroy(renderTexture);
        yield return null;
    }
   
    /*
     * This function sends the actual email.
     * 
     * @param callBack:         Callback function called when email is sent
     * @param senderUsername:   The name of the person who's sending the email
     * @param senderAddress:    The sender email address
     * @param senderPassword:   The sending email's password
     * @param subject:          The subject of the email
     * @param body:             The email body
     * @param attachments:      The list of files to attach to the email
     */
    private IEnumerator SendEmail(Action<object, AsyncCompletedEventArgs> callBack,
        string senderUsername, string senderAddress, string senderPassword,
        string subject = "No Subject",
        string body = "No Content",
        string[] attachments = null)
    {

        //Lets fetch the bug report email 
        //(I have to do it in several steps because the request is quite monolithic
        string path = "https://www.sim-portal.example/.rest/nodes/v1/dam/Static/sim/rss/bug-report-email.json";
        
        //We still have to auth to get the file management file:
        string authValue = MANAGER_UserManagement.Instance.authenticateBasic("<BACKEND_USER>", "<BACKEND_PASSWORD>");
        // Clearing first matters because Dictionary.Add throws on a duplicate key, which would
        // happen on a second call.
        headers.Clear();
        headers.Add("AUTHORIZATION", authValue);
        ///////////////////////////ONCE AUTHENTICATED:
        
        string uuid = "";
        //This request requires authorization headers
        WWW www = new WWW(path, null, headers);
        // The timer adds 0.1 per 0.1 s wait, so polling stops after about 5.1 s if the request
        // hasn't finished.
        float timer = 0;
        float f_timeOutOnCheck = 5f;

        while (!www.isDone && timer <= f_timeOutOnCheck)
        {
            timer += 0.1f;
            Debug.Log("fetching email address file... ");
            yield return new WaitForSecondsRealtime(0.1f);
        }

        yield return null;

        // On timeout no lookups run, and receiverAddress keeps its previous value, which is empty
        // on the first call.
        if (timer > f_timeOutOnCheck)
        {
            Debug.LogError("ERROR: fetching email address file: TIME OUT");
        }
        else
        {


            if (www.bytesDownloaded > 0)
            {
                if (String.IsNullOrEmpty(www.error))
                {
                    // Requests the same path again with the shared headers and takes the
                    // "identifier" field as the uuid; uuid stays empty if nothing is returned.
                    yield return StartCoroutine(GetUUIDFromFileAt((value) =>
                    {
                        if (!String.IsNullOrEmpty(value))
                        {
                            uuid = value;
                        }
                    }, path));
                }
                else
                {
                    Debug.LogError("ERROR: Can't read bug report email file!");
                }
            }
            else
            {
                Debug.LogError("ERROR: Bug report email file could not be found!");
            }




            //this request doesn't need any authentication, as it is public
            string emailURL = "https://www.sim-portal.example/dam/jcr:" + uuid;
            // This second request carries no headers and is built from whatever uuid holds, then
            // polled every frame with no timeout.
            WWW request = new WWW(emailURL);

            while (!request.isDone)
            {
                yield return null;
            }            
            
            if (request.bytesDownloaded > 0)
            {
                // The recipient is read from the "bug-report-email" field of the returned JSON.
                JSONNode info = JSON.Parse(request.text);
                receiverAddress = (string)info["bug-report-email"];
                Debug.LogWarning("email: " + receiverAddress);
            }
            else
            {
                Debug.LogError("ERROR: Bug report email file not found on server!");
            }
        }        

        var message = new System.Net.Mail.MailMessage();
    
        // The sender display name ends in "(C6)" or "(C3)" depending on ApplicationManager.isC6.
        string systemName = ApplicationManager.Instance.isC6 ? "C6" : "C3";
        message.From = new System.Net.Mail.MailAddress(senderAddress,
            "[No Reply] Bug Report: Ventilator Simulation (" + systemName + ")",
            System.Text.Encoding.UTF8);
        
        message.Subject = subject;
        message.Body = body;
        
        // Each entry is a file path given to a new Attachment; a null or empty array sends the
        // message without attachments.
        if (attachments != null && attachments.Length > 0)
        {
            for (int i = 0; i < attachments.Length; i++)
            {
                message.Attachments.Add(new Attachment(attachments[i]));
            }
        }


        // The recipient comes from the lookup above, so it is the fetched address or
        // receiverAddress's previous value.
        message.To.Add(receiverAddress);
        // Sends on port 587 with SSL enabled, authenticating with the sender address and password
        // passed in.
        var smtp = new System.Net.Mail.SmtpClient("mail.sim-portal.example")
        {
            Port = 587,
            Credentials = new NetworkCredential(senderAddress, senderPassword),
            EnableSsl = true            
        };

        // This callback is set on ServicePointManager, so it applies to every later TLS connection
        // in the process. It accepts a certificate only when no policy errors were reported.
        ServicePointManager.ServerCertificateValidationCallback =
            delegate (object s, X509Certificate certificate,
            X509Chain chain, SslPolicyErrors sslPolicyErrors)
            { return sslPolicyErrors == SslPolicyErrors.None; };

        // The callback is wrapped as the completion handler, and SendAsync returns at once; this
        // coroutine ends without waiting for delivery, and the result arrives later through that
        // handler with the "token" user state.
        smtp.SendCompleted += new SendCompletedEventHandler(callBack.Invoke);
        smtp.SendAsync(message, "token");
        yield return null;
    }

    public IEnumerator GetUUIDFromFileAt(Action<string> returnUUID, string url)
    {
        WWW request = new WWW(url, null, headers);

        while (!request.isDone)
        {
            yield return null;
        }

        // Every "@" is stripped before parsing, so a response key written as "@identifier" can be
        // read below as "identifier".
        string result = request.text.Replace("@", "");
        
        if(String.IsNullOrEmpty(result))
        {
            Debug.LogError("UUID NOT FOUND");
            // An empty response reports an empty string rather than null, and callers check with
            // IsNullOrEmpty.
            returnUUID("");
        }
        else
        {
            JSONNode info = JSON.Parse(result);
            string JCRUUID = (string)info["identifier"];
            returnUUID(JCRUUID);
        }

        yield return null;
    }


    /*
     * This does the actual sending of the email, using an online form/server as a proxy.
     */
    public IEnumerator OnSendEmailThroughWebClient(
        Action<KeyValuePair<bool, string>> value,
        string fromName, string subject, string dirPath)
    {
        // Field names are the ones the receiving form reads, and fromName and subject pass through
        // unchanged.
        WWWForm form = new WWWForm();
        form.AddField("post_fromName", fromName);
        form.AddField("post_subject", subject);

        //-> Making a zip file and adding it to the email
        lzip.compressDir(dirPath, 5, dirPath + ".zip", false, null, false);

        // Compression writes an archive beside the folder, named the folder path plus ".zip", and
        // the code waits a fixed 3 s real time before reading it back.
        yield return new WaitForSecondsRealtime(3); //Wait for the file to be created
        
        byte[] bytes = File.ReadAllBytes(dirPath + ".zip");
        // The zip is attached under "post_file" with its full local path as the file name and a
        // text/plain content type.
        form.AddBinaryData("post_file", bytes, dirPath + ".zip", "text/plain");        

        form.AddField("post_content", "<h1>BUG REPORT</h1>\n" + "<p>A bug report came in from the Quasavel-C6 Simulator application.</p>");
        

        //the low cost PHP proxy:
        string url = "";


        //DEV SERVER:
        url = @"http://www.dev.report-proxy.example/Quasavel/WebMail.php";
        
       
        // Polls once per frame until the POST finishes, without a time limit.
        WWW www = new WWW(url, form);
        
        float timeout = 0;
        while (!www.isDone)
        {
            timeout += Time.unscaledDeltaTime;
            yield return null;
        }

        if (www.bytesDownloaded > 0)
        {
            if (String.IsNullOrEmpty(www.error))
            {
                // Success means the response contains "true|", and the text after the first "|" is
                // returned, so "true|sent" yields "sent". A response starting with "ERROR" is
                // tagged "ERROR 1" and any other response "ERROR 2".
                if (www.text.Contains("true|"))
                {
                    value(new KeyValuePair<bool, string>(
                        true, www.text.Split('|')[1]));
                }
                else if (www.text.StartsWith("ERROR"))
                {
                    value(new KeyValuePair<bool, string>(
                    false, "ERROR 1: " + www.text + " //// " + www.error));
                }
                else
                {
                    value(new KeyValuePair<bool, string>(
                    false, "ERROR 2: " + www.text + " //// " + www.error));
                }
            }
            else
            {
                // A transport error reports the raw text and error, and an empty download is
                // reported as "Could not reach database."
                value(new KeyValuePair<bool, string>(
                false, www.text + " //// " + www.error));
            }
        }
        else
        {
            value(new KeyValuePair<bool, string>(
                false, www.text + "---ERROR: Could not reach database." + www.error));
        }
        yield return null;
    }

    /* ------------------ SUBCLASSES: ---------- */

    [System.Serializable]
    public class PatientEvent
    {
        /// <summary>
        /// Plain data holder for one logged patient event; content is the message text, and
        /// timestamp holds the minute-precision string passed in by LogPatientEvent.
        /// </summary>
        public string content = "";
        public string timestamp = "";

        public PatientEvent(string newtimestamp, string newcontent)
        {
            timestamp = newtimestamp;
            content = newcontent;
        }
    }
}
