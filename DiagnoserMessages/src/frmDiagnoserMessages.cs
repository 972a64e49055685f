using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DiagnoserMessages
{
    /// <summary>
    /// Popup in the lower right corner of the screen that shows the pending notices of its process
    /// one after another, each with its type icon for its TimeToShow seconds, deletes each one once
    /// shown, and closes when none is left.
    /// </summary>
    public partial class frmDiagnoserMessages : Form
    {
        /// <summary>
        /// The popup's own entry in ProcessMessageTypes, which says whether it shows single or
        /// multiple notices.
        /// </summary>
        private const int ProcessId = 1;

        /// <summary>
        /// Values of the MessageType column, named as Utils.imageType names the icons.
        /// </summary>
        private enum MessageTypes
        {
            OK, ERROR, WARNING, INFO
        }

        private DiagnoserMessageModelo message;

        public frmDiagnoserMessages()
        {
            InitializeComponent();
        }

        private void frmDiagnoserMessages_Load(object sender, EventArgs e)
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width, area.Bottom - Height);
            ShowNextMessage();
        }

        private void ShowNextMessage()
        {
            List<DiagnoserMessageModelo> messages = DBContext.GetMessage(ProcessId);
            if (messages == null || messages.Count == 0)
            {
                Close();
                return;
            }
            message = messages[0];
            lblMessage.Text = message.message_;
            picMessageType.Image = Utils.imageType(((MessageTypes)message.messageType_).ToString());
            tmrShow.Interval = message.timeToShow_ * 1000;
            tmrShow.Start();
        }

        private void tmrShow_Tick(object sender, EventArgs e)
        {
            tmrShow.Stop();
            DBContext.UpdateMessage(message.messageId_);
            ShowNextMessage();
        }
    }
}
