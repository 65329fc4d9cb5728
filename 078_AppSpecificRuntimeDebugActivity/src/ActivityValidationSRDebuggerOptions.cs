/*
 * Provides a second SRDebugger option container for checking activities in bulk. Constructing it
 * registers it in the panel. Validate splits the entered comma-separated CIDs, awaits the
 * validation service for each in turn, and shows the combined reports in the bug report sheet.
 * Closing removes the container and fires Closed once, which the caller uses to restore its own
 * options.
 */
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using AppSpecific.Runtime.Debug.Activity.Validation;
using JetBrains.Annotations;
using SRDebugger;
using Zenject;

namespace AppSpecific.Runtime.Debug.Activity
{
    public class ActivityValidationSRDebuggerOptions : INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by CloseActivityValidationTool, which then clears all subscribers.
        /// </summary>
        public event System.Action Closed;

        private IActivityValidationService _activityValidationService;

        [Category("Activity Validation Options")]
        [DisplayName("Validate Payloads")]
        [Sort(1)]
        public bool ValidatePayloads { get; set; } = true;

        [Category("Activity Validation Options")]
        [DisplayName("Validate Assets")]
        [Sort(2)]
        public bool ValidateAssets { get; set; } = true;

        [Category("Activity Validation Options")]
        [DisplayName("Autoplay Activity")]
        [Sort(3)]
        public bool AutoplayActivity { get; set; }

        public ActivityValidationSRDebuggerOptions(IActivityValidationService activityValidationService)
        {
            _activityValidationService = activityValidationService;
            // The container appears in SRDebugger as soon as it is constructed.
            SRDebug.Instance.AddOptionContainer(this);
        }


        [Category("Activity Validation")]
        [DisplayName("Close Activity Validation Tool")]
        [Sort(1)]
        public void CloseActivityValidationTool()
        {
            SRDebug.Instance.RemoveOptionContainer(this);
            Closed?.Invoke();
            // Clearing the subscribers stops a second close from re-running handlers such as
            // re-adding the parent container.
            Closed = null;
        }

        private string _cids;
        // User entered cid value
        [Category("Activity Validation")]
        [DisplayName("CIDs")]
        [Sort(2)]
        public string Cids
        {
            get { return _cids; }
            // Removes all whitespace, so " a1, b2\n" becomes "a1,b2". The value must not be null
            // for Regex.Replace.
            set { _cids = Regex.Replace(value,@"\s+",""); }
        }

        [Category("Activity Validation")]
        [DisplayName("Validate")]
        [Sort(3)]
        public async void Validate()
        {
            if (string.IsNullOrEmpty(Cids)) {
                ValidationStatus = "Please enter a valid CID.";
                return;
            }

            // Empty entries between commas are kept and passed to the service as they are;
            // "a1,,b2" gives three CIDs.
            string[] cids = Cids.Split(',');

            int successCount = 0;
            int failedCount = 0;

            StringBuilder validationReports = new StringBuilder();
            foreach (var cid in cids) {
                ValidationStatus = $"Validating CID {cid}...";
                // The status shown before each await names the CID currently being checked.
                var report = await _activityValidationService.ValidateActivity(cid, AutoplayActivity);

                validationReports.AppendLine(report.Report);
                if (report.Success) {
                    successCount++;
                }
                else {
                    failedCount++;
                }
            }



            // For example, three CIDs with one failing end with "2 Passed" and "1 Failed".
            validationReports.AppendLine($"Validation Completed:\n{successCount} Passed\n{failedCount} Failed");

            // Shows all reports as the bug report sheet's text, with no completion callback and no
            // screenshot.
            SRDebug.Instance.ShowBugReportSheet(null, false, validationReports.ToString());
            // Clears the progress text once the sheet is shown.
            ValidationStatus = string.Empty;
        }



        private string _validationStatus;
        [Category("Activity Validation")]
        [DisplayName("Validation Status")]
        [Sort(4)]
        public string ValidationStatus
        {
            get { return _validationStatus; }
            set
            {
                _validationStatus = value;  OnPropertyChanged();
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


    }

}
