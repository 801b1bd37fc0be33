namespace EvnoMex
{
    partial class FormAbout
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Description = new System.Windows.Forms.Label();
            this.label_Tool = new System.Windows.Forms.Label();
            this.label_MacAddress = new System.Windows.Forms.Label();
            this.label_Registration = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_Description
            // 
            this.label_Description.Location = new System.Drawing.Point(12, 12);
            this.label_Description.Name = "label_Description";
            this.label_Description.Size = new System.Drawing.Size(400, 30);
            this.label_Description.TabIndex = 0;
            // 
            // label_Tool
            // 
            this.label_Tool.Location = new System.Drawing.Point(12, 48);
            this.label_Tool.Name = "label_Tool";
            this.label_Tool.Size = new System.Drawing.Size(400, 20);
            this.label_Tool.TabIndex = 1;
            // 
            // label_MacAddress
            // 
            this.label_MacAddress.Location = new System.Drawing.Point(12, 72);
            this.label_MacAddress.Name = "label_MacAddress";
            this.label_MacAddress.Size = new System.Drawing.Size(400, 20);
            this.label_MacAddress.TabIndex = 2;
            // 
            // label_Registration
            // 
            this.label_Registration.Location = new System.Drawing.Point(12, 96);
            this.label_Registration.Name = "label_Registration";
            this.label_Registration.Size = new System.Drawing.Size(400, 20);
            this.label_Registration.TabIndex = 3;
            // 
            // button_OK
            // 
            this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_OK.Location = new System.Drawing.Point(337, 126);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 4;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // FormAbout
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 161);
            this.Controls.Add(this.label_Description);
            this.Controls.Add(this.label_Tool);
            this.Controls.Add(this.label_MacAddress);
            this.Controls.Add(this.label_Registration);
            this.Controls.Add(this.button_OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label_Description;
        private System.Windows.Forms.Label label_Tool;
        private System.Windows.Forms.Label label_MacAddress;
        private System.Windows.Forms.Label label_Registration;
        private System.Windows.Forms.Button button_OK;
    }
}
