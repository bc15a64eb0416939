/*
 * Downloads the file at Link into Downloadpath under NewDownloadName while a progress bar shows
 * the percentage. The transfer is skipped when a file already there has the same non-zero size as
 * the server's Content-Length. A 60-second timer starts with the form and cancels the WebClient
 * when it elapses; each progress event restarts it, so only a stall of that length cancels. The
 * completed handler or the Cancel button sets success and status and then disposes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Utils.PrerequesDownload
{
    public class DownloadManagerForm : Form
    {
        public string Link { get; set; }
        public string Downloadpath { get; set; }
        public string DownloadName { get; set; }
        public string NewDownloadName { get; set; }
        public bool success { get; private set; }
        public PrerequisiteInstallManager.Status status { get; private set; }
        /// <summary>
        /// 60000 ms, so a download is cancelled after 60 seconds without a progress event.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer(60000);
        private System.Net.WebClient wc = null;
        /// <summary>
        /// Kept in a field so the lambda can detach itself the first time it fires.
        /// </summary>
        private System.Timers.ElapsedEventHandler handler = null;
        private System.ComponentModel.IContainer components;
        private AMT_SW_GUI.AMT_OuterButton ButtonCancel;
        private ProgressBar pBar;
        public DownloadManagerForm()
        {
            InitializeComponent();
            handler = new System.Timers.ElapsedEventHandler((sender, args) => 
            {
                timer.Elapsed -= handler;
                wc.CancelAsync(); 
            });

            timer.Elapsed += handler;
            timer.Enabled = true;            
        }
        /// <summary>
        /// Measures the file at Downloadpath/NewDownloadName and compares its length with the
        /// Content-Length header for downLoadableFile. For example, 1048576 bytes on disk against a
        /// header of "1048576" gives true, and an empty local file never matches.
        /// </summary>
        private bool AreFilesSimilar(string localFile, string downLoadableFile)
        {
            float localFileSize = 0;
            float downloadFileSize = 0;

            System.IO.FileInfo downloadedFile = new System.IO.FileInfo(System.IO.Path.Combine(Downloadpath, NewDownloadName));
            localFileSize = downloadedFile.Length;

            using (System.Net.WebClient wb = new System.Net.WebClient())
            {
                wb.OpenRead(new Uri(downLoadableFile)).Close();
                downloadFileSize = float.Parse(wb.ResponseHeaders["Content-Length"]);
                wb.CancelAsync();
                wb.Dispose();
            }

            if (localFileSize == downloadFileSize && localFileSize != 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        public bool DownloadFile()
        {
            this.Text = "Downloading " + NewDownloadName;
            if (!System.IO.Directory.Exists(Downloadpath))
            {
                System.IO.Directory.CreateDirectory(Downloadpath);
            }
            System.IO.FileInfo cbfile = new System.IO.FileInfo(System.IO.Path.Combine(Downloadpath, NewDownloadName));
            float ActualDownloading = GetFileSize(Link);
            // The short-circuit calls AreFilesSimilar only when the file exists, because reading
            // FileInfo.Length for a missing file throws.
            if (!System.IO.File.Exists(System.IO.Path.Combine(Downloadpath, NewDownloadName)) || !AreFilesSimilar(cbfile.FullName, Link))
            {
                using (wc = new System.Net.WebClient())
                {
                    wc.DownloadProgressChanged += wc_DownloadProgressChanged;
                    wc.DownloadFileCompleted += wc_DownloadFileCompleted;
                    this.Text = string.Format("Downloading {0} Size {1} MBytes ", DownloadName, ActualDownloading);
                    // DownloadFileAsync returns at once, so the success returned just after it
                    // holds the value from before the transfer ends; wc_DownloadFileCompleted sets
                    // the outcome later.
                    wc.DownloadFileAsync(new System.Uri(Link), Downloadpath + "/" + NewDownloadName);
                }
                return success;
            }
            else
            {
                // The file on disk already matches the server size, so nothing is fetched.
                success = true;
            }
            return success;


        }
        /// <summary>
        /// Converts Content-Length from bytes to megabytes for the window title: 5242880 bytes
        /// gives 5.0. A missing header converts to 0.
        /// </summary>
        private float GetFileSize(string link)
        {
            long filesize = 0;
            using (System.Net.WebClient wb = new System.Net.WebClient())
            {
                wb.OpenRead(new Uri(link)).Close();
                filesize = Convert.ToInt64(wb.ResponseHeaders["Content-Length"]);
                wb.CancelAsync();
                wb.Dispose();
            }
            return filesize / 1024.0f / 1024.0f;
        }
        /// <summary>
        /// Restarting the timer on every progress event makes the 60 seconds count from the last
        /// progress rather than from the start.
        /// </summary>
        private void wc_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            pBar.Value = e.ProgressPercentage;
            if (!this.IsDisposed)
            {
                timer.Stop();
                timer.Start();
            }
        }

        /// <summary>
        /// Cancellation covers both the stall timer and the Cancel button; every branch sets
        /// success and status and then disposes the form.
        /// </summary>
        void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            pBar.Value = 0;
            if (e.Cancelled)
            {
                success = false;
                status = PrerequisiteInstallManager.Status.Canceled;
                this.Dispose();

            }
            else if (e.Error != null)
            {
                success = false;
                status = PrerequisiteInstallManager.Status.Failed;
                this.Dispose();
            }
            else
            {
                success = true;
                status = PrerequisiteInstallManager.Status.Succeeded;
                this.Dispose();
            }
        }
        public void CancelCurrentDownload()
        {
            status = PrerequisiteInstallManager.Status.Canceled;
            wc.CancelAsync();
            this.Dispose();
        }
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            this.CancelCurrentDownload();
        }

        /// <summary>
        /// The timer and the WebClient are released whatever the disposing flag says; only the
        /// component container depends on it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.timer != null)
            {
                timer.Close();
                this.timer.Dispose();
            }
            if (this.wc != null)
            {
                this.wc.Dispose();
            }
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the progress bar and the Cancel button; the equal minimum and maximum sizes fix
        /// the window at 483×116.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadManagerForm));
            this.ButtonCancel = new AMT_SW_GUI.AMT_OuterButton(this.components);
            this.pBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ButtonCancel.BackColor = System.Drawing.Color.Transparent;
            this.ButtonCancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ButtonCancel.BackgroundImage")));
            this.ButtonCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ButtonCancel.CausesValidation = false;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.FlatAppearance.BorderSize = 0;
            this.ButtonCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.ButtonCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ButtonCancel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(59)))), ((int)(((byte)(108)))));
            this.ButtonCancel.Location = new System.Drawing.Point(380, 47);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 18;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // pBar
            // 
            this.pBar.BackColor = System.Drawing.SystemColors.Control;
            this.pBar.Location = new System.Drawing.Point(11, 15);
            this.pBar.Name = "pBar";
            this.pBar.Size = new System.Drawing.Size(444, 26);
            this.pBar.TabIndex = 0;
            // 
            // DownloadManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::Utils.Properties.Resources.background;
            this.ClientSize = new System.Drawing.Size(467, 77);
            this.Controls.Add(this.pBar);
            this.Controls.Add(this.ButtonCancel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(483, 116);
            this.MinimumSize = new System.Drawing.Size(483, 116);
            this.Name = "DownloadManagerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DownloadManagerForm";
            this.ResumeLayout(false);

        }

       
    }
}
