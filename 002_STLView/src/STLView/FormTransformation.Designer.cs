namespace STLView
{
  partial class FormTransformation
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
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.gbTranslation = new System.Windows.Forms.GroupBox();
            this.tbTransZ = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbTransY = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbTransX = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gbRotation = new System.Windows.Forms.GroupBox();
            this.rbRotCustom = new System.Windows.Forms.RadioButton();
            this.rbRotZ = new System.Windows.Forms.RadioButton();
            this.rbRotY = new System.Windows.Forms.RadioButton();
            this.rbRotX = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.tbRotAngle = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tbRotZ = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbRotY = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tbRotX = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.gbMirroring = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.rbMirrorZ = new System.Windows.Forms.RadioButton();
            this.rbMirrorY = new System.Windows.Forms.RadioButton();
            this.rbMirrorX = new System.Windows.Forms.RadioButton();
            this.label10 = new System.Windows.Forms.Label();
            this.tbMirrorOffset = new System.Windows.Forms.TextBox();
            this.cbTranslation = new System.Windows.Forms.CheckBox();
            this.cbRotation = new System.Windows.Forms.CheckBox();
            this.cbMirroring = new System.Windows.Forms.CheckBox();
            this.cbScaling = new System.Windows.Forms.CheckBox();
            this.gbScaling = new System.Windows.Forms.GroupBox();
            this.tbScaleFactor = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.gbTranslation.SuspendLayout();
            this.gbRotation.SuspendLayout();
            this.gbMirroring.SuspendLayout();
            this.gbScaling.SuspendLayout();
            this.SuspendLayout();
            // 
            // bOk
            // 
            this.bOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bOk.AutoSize = true;
            this.bOk.Location = new System.Drawing.Point(12, 406);
            this.bOk.Name = "bOk";
            this.bOk.Size = new System.Drawing.Size(129, 23);
            this.bOk.TabIndex = 3;
            this.bOk.Text = "Reset Transformation(s)";
            this.bOk.UseVisualStyleBackColor = true;
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(151, 406);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(75, 23);
            this.bCancel.TabIndex = 4;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // gbTranslation
            // 
            this.gbTranslation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbTranslation.Controls.Add(this.tbTransZ);
            this.gbTranslation.Controls.Add(this.label3);
            this.gbTranslation.Controls.Add(this.tbTransY);
            this.gbTranslation.Controls.Add(this.label2);
            this.gbTranslation.Controls.Add(this.tbTransX);
            this.gbTranslation.Controls.Add(this.label1);
            this.gbTranslation.Enabled = false;
            this.gbTranslation.Location = new System.Drawing.Point(33, 12);
            this.gbTranslation.Name = "gbTranslation";
            this.gbTranslation.Size = new System.Drawing.Size(362, 55);
            this.gbTranslation.TabIndex = 3;
            this.gbTranslation.TabStop = false;
            this.gbTranslation.Text = "Translation";
            // 
            // tbTransZ
            // 
            this.tbTransZ.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbTransZ.Location = new System.Drawing.Point(229, 19);
            this.tbTransZ.Name = "tbTransZ";
            this.tbTransZ.Size = new System.Drawing.Size(65, 20);
            this.tbTransZ.TabIndex = 2;
            this.tbTransZ.Text = "0.0";
            this.tbTransZ.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(206, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(17, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Z:";
            // 
            // tbTransY
            // 
            this.tbTransY.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbTransY.Location = new System.Drawing.Point(128, 19);
            this.tbTransY.Name = "tbTransY";
            this.tbTransY.Size = new System.Drawing.Size(65, 20);
            this.tbTransY.TabIndex = 1;
            this.tbTransY.Text = "0.0";
            this.tbTransY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(105, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(17, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Y:";
            // 
            // tbTransX
            // 
            this.tbTransX.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbTransX.Location = new System.Drawing.Point(29, 19);
            this.tbTransX.Name = "tbTransX";
            this.tbTransX.Size = new System.Drawing.Size(65, 20);
            this.tbTransX.TabIndex = 0;
            this.tbTransX.Text = "0.0";
            this.tbTransX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(17, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "X:";
            // 
            // gbRotation
            // 
            this.gbRotation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbRotation.Controls.Add(this.rbRotCustom);
            this.gbRotation.Controls.Add(this.rbRotZ);
            this.gbRotation.Controls.Add(this.rbRotY);
            this.gbRotation.Controls.Add(this.rbRotX);
            this.gbRotation.Controls.Add(this.label8);
            this.gbRotation.Controls.Add(this.tbRotAngle);
            this.gbRotation.Controls.Add(this.label7);
            this.gbRotation.Controls.Add(this.tbRotZ);
            this.gbRotation.Controls.Add(this.label4);
            this.gbRotation.Controls.Add(this.tbRotY);
            this.gbRotation.Controls.Add(this.label5);
            this.gbRotation.Controls.Add(this.tbRotX);
            this.gbRotation.Controls.Add(this.label6);
            this.gbRotation.Enabled = false;
            this.gbRotation.Location = new System.Drawing.Point(33, 73);
            this.gbRotation.Name = "gbRotation";
            this.gbRotation.Size = new System.Drawing.Size(362, 111);
            this.gbRotation.TabIndex = 6;
            this.gbRotation.TabStop = false;
            this.gbRotation.Text = "Rotation";
            // 
            // rbRotCustom
            // 
            this.rbRotCustom.AutoSize = true;
            this.rbRotCustom.Location = new System.Drawing.Point(6, 71);
            this.rbRotCustom.Name = "rbRotCustom";
            this.rbRotCustom.Size = new System.Drawing.Size(63, 17);
            this.rbRotCustom.TabIndex = 4;
            this.rbRotCustom.Text = "Custom:";
            this.rbRotCustom.UseVisualStyleBackColor = true;
            this.rbRotCustom.CheckedChanged += new System.EventHandler(this.rbRotCustom_CheckedChanged);
            // 
            // rbRotZ
            // 
            this.rbRotZ.AutoSize = true;
            this.rbRotZ.Location = new System.Drawing.Point(122, 45);
            this.rbRotZ.Name = "rbRotZ";
            this.rbRotZ.Size = new System.Drawing.Size(54, 17);
            this.rbRotZ.TabIndex = 3;
            this.rbRotZ.Text = "Z Axis";
            this.rbRotZ.UseVisualStyleBackColor = true;
            this.rbRotZ.CheckedChanged += new System.EventHandler(this.rbRotZ_CheckedChanged);
            // 
            // rbRotY
            // 
            this.rbRotY.AutoSize = true;
            this.rbRotY.Location = new System.Drawing.Point(63, 45);
            this.rbRotY.Name = "rbRotY";
            this.rbRotY.Size = new System.Drawing.Size(54, 17);
            this.rbRotY.TabIndex = 2;
            this.rbRotY.Text = "Y Axis";
            this.rbRotY.UseVisualStyleBackColor = true;
            this.rbRotY.CheckedChanged += new System.EventHandler(this.rbRotY_CheckedChanged);
            // 
            // rbRotX
            // 
            this.rbRotX.AutoSize = true;
            this.rbRotX.Location = new System.Drawing.Point(6, 45);
            this.rbRotX.Name = "rbRotX";
            this.rbRotX.Size = new System.Drawing.Size(54, 17);
            this.rbRotX.TabIndex = 1;
            this.rbRotX.Text = "X Axis";
            this.rbRotX.UseVisualStyleBackColor = true;
            this.rbRotX.CheckedChanged += new System.EventHandler(this.rbRotX_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(117, 22);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(50, 13);
            this.label8.TabIndex = 7;
            this.label8.Text = "° around:";
            // 
            // tbRotAngle
            // 
            this.tbRotAngle.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbRotAngle.Location = new System.Drawing.Point(51, 19);
            this.tbRotAngle.Name = "tbRotAngle";
            this.tbRotAngle.Size = new System.Drawing.Size(65, 20);
            this.tbRotAngle.TabIndex = 0;
            this.tbRotAngle.Text = "0.0";
            this.tbRotAngle.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 22);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(39, 13);
            this.label7.TabIndex = 6;
            this.label7.Text = "Rotate";
            // 
            // tbRotZ
            // 
            this.tbRotZ.Enabled = false;
            this.tbRotZ.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbRotZ.Location = new System.Drawing.Point(271, 70);
            this.tbRotZ.Name = "tbRotZ";
            this.tbRotZ.Size = new System.Drawing.Size(55, 20);
            this.tbRotZ.TabIndex = 7;
            this.tbRotZ.Text = "0.0";
            this.tbRotZ.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(248, 73);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(17, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Z:";
            // 
            // tbRotY
            // 
            this.tbRotY.Enabled = false;
            this.tbRotY.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbRotY.Location = new System.Drawing.Point(180, 70);
            this.tbRotY.Name = "tbRotY";
            this.tbRotY.Size = new System.Drawing.Size(55, 20);
            this.tbRotY.TabIndex = 6;
            this.tbRotY.Text = "0.0";
            this.tbRotY.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(157, 73);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(17, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Y:";
            // 
            // tbRotX
            // 
            this.tbRotX.Enabled = false;
            this.tbRotX.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbRotX.Location = new System.Drawing.Point(91, 70);
            this.tbRotX.Name = "tbRotX";
            this.tbRotX.Size = new System.Drawing.Size(55, 20);
            this.tbRotX.TabIndex = 5;
            this.tbRotX.Text = "0.0";
            this.tbRotX.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(68, 73);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(17, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "X:";
            // 
            // gbMirroring
            // 
            this.gbMirroring.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbMirroring.Controls.Add(this.label9);
            this.gbMirroring.Controls.Add(this.rbMirrorZ);
            this.gbMirroring.Controls.Add(this.rbMirrorY);
            this.gbMirroring.Controls.Add(this.rbMirrorX);
            this.gbMirroring.Controls.Add(this.label10);
            this.gbMirroring.Controls.Add(this.tbMirrorOffset);
            this.gbMirroring.Enabled = false;
            this.gbMirroring.Location = new System.Drawing.Point(33, 190);
            this.gbMirroring.Name = "gbMirroring";
            this.gbMirroring.Size = new System.Drawing.Size(362, 111);
            this.gbMirroring.TabIndex = 12;
            this.gbMirroring.TabStop = false;
            this.gbMirroring.Text = "Mirroring";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(3, 73);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(38, 13);
            this.label9.TabIndex = 8;
            this.label9.Text = "Offset:";
            // 
            // rbMirrorZ
            // 
            this.rbMirrorZ.AutoSize = true;
            this.rbMirrorZ.Location = new System.Drawing.Point(122, 45);
            this.rbMirrorZ.Name = "rbMirrorZ";
            this.rbMirrorZ.Size = new System.Drawing.Size(54, 17);
            this.rbMirrorZ.TabIndex = 2;
            this.rbMirrorZ.Text = "Z Axis";
            this.rbMirrorZ.UseVisualStyleBackColor = true;
            this.rbMirrorZ.CheckedChanged += new System.EventHandler(this.rbMirrorZ_CheckedChanged);
            // 
            // rbMirrorY
            // 
            this.rbMirrorY.AutoSize = true;
            this.rbMirrorY.Location = new System.Drawing.Point(63, 45);
            this.rbMirrorY.Name = "rbMirrorY";
            this.rbMirrorY.Size = new System.Drawing.Size(54, 17);
            this.rbMirrorY.TabIndex = 1;
            this.rbMirrorY.Text = "Y Axis";
            this.rbMirrorY.UseVisualStyleBackColor = true;
            this.rbMirrorY.CheckedChanged += new System.EventHandler(this.rbMirrorY_CheckedChanged);
            // 
            // rbMirrorX
            // 
            this.rbMirrorX.AutoSize = true;
            this.rbMirrorX.Location = new System.Drawing.Point(6, 45);
            this.rbMirrorX.Name = "rbMirrorX";
            this.rbMirrorX.Size = new System.Drawing.Size(54, 17);
            this.rbMirrorX.TabIndex = 0;
            this.rbMirrorX.Text = "X Axis";
            this.rbMirrorX.UseVisualStyleBackColor = true;
            this.rbMirrorX.CheckedChanged += new System.EventHandler(this.rbMirrorX_CheckedChanged);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 22);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(65, 13);
            this.label10.TabIndex = 6;
            this.label10.Text = "Mirror along:";
            // 
            // tbMirrorOffset
            // 
            this.tbMirrorOffset.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbMirrorOffset.Location = new System.Drawing.Point(51, 70);
            this.tbMirrorOffset.Name = "tbMirrorOffset";
            this.tbMirrorOffset.Size = new System.Drawing.Size(65, 20);
            this.tbMirrorOffset.TabIndex = 4;
            this.tbMirrorOffset.Text = "0.0";
            this.tbMirrorOffset.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // cbTranslation
            // 
            this.cbTranslation.AutoSize = true;
            this.cbTranslation.Location = new System.Drawing.Point(12, 31);
            this.cbTranslation.Name = "cbTranslation";
            this.cbTranslation.Size = new System.Drawing.Size(15, 14);
            this.cbTranslation.TabIndex = 0;
            this.cbTranslation.UseVisualStyleBackColor = true;
            this.cbTranslation.CheckedChanged += new System.EventHandler(this.cbTranslation_CheckedChanged);
            // 
            // cbRotation
            // 
            this.cbRotation.AutoSize = true;
            this.cbRotation.Location = new System.Drawing.Point(12, 121);
            this.cbRotation.Name = "cbRotation";
            this.cbRotation.Size = new System.Drawing.Size(15, 14);
            this.cbRotation.TabIndex = 1;
            this.cbRotation.UseVisualStyleBackColor = true;
            this.cbRotation.CheckedChanged += new System.EventHandler(this.cbRotation_CheckedChanged);
            // 
            // cbMirroring
            // 
            this.cbMirroring.AutoSize = true;
            this.cbMirroring.Location = new System.Drawing.Point(12, 235);
            this.cbMirroring.Name = "cbMirroring";
            this.cbMirroring.Size = new System.Drawing.Size(15, 14);
            this.cbMirroring.TabIndex = 2;
            this.cbMirroring.UseVisualStyleBackColor = true;
            this.cbMirroring.CheckedChanged += new System.EventHandler(this.cbMirroring_CheckedChanged);
            // 
            // cbScaling
            // 
            this.cbScaling.AutoSize = true;
            this.cbScaling.Location = new System.Drawing.Point(12, 326);
            this.cbScaling.Name = "cbScaling";
            this.cbScaling.Size = new System.Drawing.Size(15, 14);
            this.cbScaling.TabIndex = 5;
            this.cbScaling.UseVisualStyleBackColor = true;
            this.cbScaling.CheckedChanged += new System.EventHandler(this.cbScaling_CheckedChanged);
            // 
            // gbScaling
            // 
            this.gbScaling.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbScaling.Controls.Add(this.tbScaleFactor);
            this.gbScaling.Controls.Add(this.label13);
            this.gbScaling.Enabled = false;
            this.gbScaling.Location = new System.Drawing.Point(33, 307);
            this.gbScaling.Name = "gbScaling";
            this.gbScaling.Size = new System.Drawing.Size(362, 55);
            this.gbScaling.TabIndex = 6;
            this.gbScaling.TabStop = false;
            this.gbScaling.Text = "Scaling";
            // 
            // tbScaleFactor
            // 
            this.tbScaleFactor.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbScaleFactor.Location = new System.Drawing.Point(51, 19);
            this.tbScaleFactor.Name = "tbScaleFactor";
            this.tbScaleFactor.Size = new System.Drawing.Size(65, 20);
            this.tbScaleFactor.TabIndex = 0;
            this.tbScaleFactor.Text = "1.0";
            this.tbScaleFactor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(6, 22);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(40, 13);
            this.label13.TabIndex = 0;
            this.label13.Text = "Factor:";
            // 
            // FormTransformation
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(407, 503);
            this.ControlBox = false;
            this.Controls.Add(this.cbScaling);
            this.Controls.Add(this.cbMirroring);
            this.Controls.Add(this.gbScaling);
            this.Controls.Add(this.cbRotation);
            this.Controls.Add(this.cbTranslation);
            this.Controls.Add(this.gbMirroring);
            this.Controls.Add(this.gbRotation);
            this.Controls.Add(this.gbTranslation);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.Name = "FormTransformation";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Model Transformation";
            this.gbTranslation.ResumeLayout(false);
            this.gbTranslation.PerformLayout();
            this.gbRotation.ResumeLayout(false);
            this.gbRotation.PerformLayout();
            this.gbMirroring.ResumeLayout(false);
            this.gbMirroring.PerformLayout();
            this.gbScaling.ResumeLayout(false);
            this.gbScaling.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

    }
    #endregion

    private System.Windows.Forms.Button bOk;
    private System.Windows.Forms.Button bCancel;
    private System.Windows.Forms.GroupBox gbTranslation;
    private System.Windows.Forms.TextBox tbTransX;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox tbTransZ;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox tbTransY;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.GroupBox gbRotation;
    private System.Windows.Forms.RadioButton rbRotX;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.TextBox tbRotAngle;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.RadioButton rbRotCustom;
    private System.Windows.Forms.RadioButton rbRotZ;
    private System.Windows.Forms.RadioButton rbRotY;
    private System.Windows.Forms.TextBox tbRotZ;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox tbRotY;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.TextBox tbRotX;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.GroupBox gbMirroring;
    private System.Windows.Forms.RadioButton rbMirrorZ;
    private System.Windows.Forms.RadioButton rbMirrorY;
    private System.Windows.Forms.RadioButton rbMirrorX;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.TextBox tbMirrorOffset;
    private System.Windows.Forms.CheckBox cbTranslation;
    private System.Windows.Forms.CheckBox cbRotation;
    private System.Windows.Forms.CheckBox cbMirroring;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.CheckBox cbScaling;
    private System.Windows.Forms.GroupBox gbScaling;
    private System.Windows.Forms.TextBox tbScaleFactor;
    private System.Windows.Forms.Label label13;
  }
}
