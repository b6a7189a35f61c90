/*
 * A dialog that edits a TransformationData object through Windows Forms data bindings. When the
 * form is shown, RefreshDataBindings rebuilds the bindings between the checkboxes and text boxes
 * and the data's properties, sets the radio buttons from the stored rotation and mirror axes, and
 * then reads every value into its control. Because bindings update only on validation, bOk_Click
 * writes each one back, checks the scale factor and closes with OK. Each checkbox enables its own
 * group box and switches the OK button's label, and the radio buttons write axis values straight
 * into the data.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace STLView
{
  internal partial class FormTransformation : Form
  {
    /// <summary>
    /// Bindings are built only in OnShown, so the caller must assign this before showing the form;
    /// replacing it later leaves the controls bound to the old object.
    /// </summary>
    public TransformationData TransformationData { get; set; }

    /// <summary>
    /// Holds the bindings made in RefreshDataBindings so bOk_Click can write them all back; it is
    /// emptied on each refresh.
    /// </summary>
    List<Binding> bindings = new List<Binding>();

    public FormTransformation()
    {
      TransformationData = new TransformationData();
      InitializeComponent();          
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      // Bindings are built here, not in the constructor, so they use whatever TransformationData
      // the caller assigned after construction.
      RefreshDataBindings();
    }

    private void RefreshDataBindings()
    {
      // Removes the bindings on every control in the tree so that showing the dialog again does
      // not add a second binding for the same property.
      ClearDataBindingsRecu(this);

      bindings.Clear();
      // Read before the radio buttons are set, because their handlers overwrite RotX, RotY and
      // RotZ.
      Vector rot = new Vector(TransformationData.RotX, TransformationData.RotY, TransformationData.RotZ).Normalized();

      // OnValidation means the data changes only when a control validates or a binding is written
      // explicitly, as bOk_Click does.
      bindings.Add(cbTranslation.DataBindings.Add("Checked", TransformationData, "TranslationEnabled", false, DataSourceUpdateMode.OnValidation));
      bindings.Add(cbRotation.DataBindings.Add("Checked", TransformationData, "RotationEnabled", false, DataSourceUpdateMode.OnValidation));
      bindings.Add(cbMirroring.DataBindings.Add("Checked", TransformationData, "MirroringEnabled", false, DataSourceUpdateMode.OnValidation));
      bindings.Add(cbScaling.DataBindings.Add("Checked", TransformationData, "ScalingEnabled", false, DataSourceUpdateMode.OnValidation));
      
      // Formatting is on so the text converts to and from the numeric properties.
      bindings.Add(tbTransX.DataBindings.Add("Text", TransformationData, "TransX", true, DataSourceUpdateMode.OnValidation));
      bindings.Add(tbTransY.DataBindings.Add("Text", TransformationData, "TransY", true, DataSourceUpdateMode.OnValidation));
      bindings.Add(tbTransZ.DataBindings.Add("Text", TransformationData, "TransZ", true, DataSourceUpdateMode.OnValidation));
      bindings.Add(tbRotAngle.DataBindings.Add("Text", TransformationData, "RotAngle", true, DataSourceUpdateMode.OnValidation));

      bindings.Add(tbRotX.DataBindings.Add("Text", TransformationData, "RotX", true, DataSourceUpdateMode.OnValidation));
      bindings.Add(tbRotY.DataBindings.Add("Text", TransformationData, "RotY", true, DataSourceUpdateMode.OnValidation));
      bindings.Add(tbRotZ.DataBindings.Add("Text", TransformationData, "RotZ", true, DataSourceUpdateMode.OnValidation));
      
      bindings.Add(tbMirrorOffset.DataBindings.Add("Text", TransformationData, "MirrorOffset", true, DataSourceUpdateMode.OnValidation));
      bindings.Add(tbScaleFactor.DataBindings.Add("Text", TransformationData, "ScaleFactor", true, DataSourceUpdateMode.OnValidation));

      // Checking a radio button raises its handler, which overwrites RotX, RotY and RotZ with the
      // unit vector of that axis; for (0, 3, 0) the data becomes (0, 1, 0).
      rbRotX.Checked = rot.IsAxis(Vector.Axis.X);
      rbRotY.Checked = rot.IsAxis(Vector.Axis.Y);
      rbRotZ.Checked = rot.IsAxis(Vector.Axis.Z);
      // Custom is chosen only when none of the three axes matched; for (1, 1, 0) all three tests
      // are false.
      rbRotCustom.Checked = !rbRotX.Checked && !rbRotY.Checked && !rbRotZ.Checked;

      // At most one of these matches, and its handler stores the same axis back.
      rbMirrorX.Checked = TransformationData.MirrorAxis == TransformationData.Axis.X;
      rbMirrorY.Checked = TransformationData.MirrorAxis == TransformationData.Axis.Y;
      rbMirrorZ.Checked = TransformationData.MirrorAxis == TransformationData.Axis.Z;

      bOk.Text = IsTransformationActive() ? "Apply Transformation(s)" : "Reset Transformation(s)";

      // Pushes the data into every bound control, including the axis values that the radio
      // handlers rewrote.
      RefreshDataBindingsRecu(this);
    }

    private void x_BindingComplete(object sender, BindingCompleteEventArgs e)
    {
      if (e.ErrorText != string.Empty)
        FormMain.ShowMessage(e.ErrorText);
    }

    private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
    {
      if (e.ErrorText != string.Empty)
        FormMain.ShowMessage(e.ErrorText);

      if (e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate && e.BindingCompleteState == BindingCompleteState.Success)
      {
        float data = TransformationData.ScaleFactor;

        if (data <= 0)
        {
          e.Cancel = true;
          FormMain.ShowMessage("Scale factor must be greater than 0!");
        }
      }
    }

    private void RefreshDataBindingsRecu(Control parent)
    {
      foreach (Binding binding in parent.DataBindings)
      {
        // Copies the data source value into the control.
        binding.ReadValue();
      }

      foreach (Control child in parent.Controls)
      {
        RefreshDataBindingsRecu(child);
      }
    }

    private void ClearDataBindingsRecu(Control parent)
    {
      parent.DataBindings.Clear();

      foreach (Control child in parent.Controls)
      {
        ClearDataBindingsRecu(child);
      }
    }

    private bool IsTransformationActive()
    {
      // True if any of the four transformation kinds is enabled; this picks the OK button's label.
      return cbTranslation.Checked || cbRotation.Checked || cbMirroring.Checked || cbScaling.Checked;
    }

    private void cbTranslation_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        // Binding sets Checked during a refresh, which raises this handler and so keeps the group
        // enabled state in line with the loaded data.
        gbTranslation.Enabled = cbTranslation.Checked;
        bOk.Text = IsTransformationActive() ? "Apply Transformation(s)" : "Reset Transformation(s)";
      }
      catch (Exception ex)
      {
        FormMain.ShowException(ex);
      }
    }

    private void cbRotation_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        gbRotation.Enabled = cbRotation.Checked;
        bOk.Text = IsTransformationActive() ? "Apply Transformation(s)" : "Reset Transformation(s)";
      }
      catch (Exception ex)
      {
        FormMain.ShowException(ex);
      }
    }

    private void cbMirroring_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        gbMirroring.Enabled = cbMirroring.Checked;
        bOk.Text = IsTransformationActive() ? "Apply Transformation(s)" : "Reset Transformation(s)";
      }
      catch (Exception ex)
      {
        FormMain.ShowException(ex);
      }
    }

    private void cbScaling_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        gbScaling.Enabled = cbScaling.Checked;
        bOk.Text = IsTransformationActive() ? "Apply Transformation(s)" : "Reset Transformation(s)";
      }
      catch (Exception ex)
      {
        FormMain.ShowException(ex);
      }
    }

    private void rbRotX_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        // Raised on both checking and unchecking; the custom axis boxes are editable only while no
        // main axis is chosen, and only checking sets the axis.
        tbRotX.Enabled = tbRotY.Enabled = tbRotZ.Enabled = !((RadioButton)sender).Checked;
        // An unchecked button leaves the data unchanged.
        if (!((RadioButton)sender).Checked)
          return;

        TransformationData.RotX = 1;
        TransformationData.RotY = 0;
        TransformationData.RotZ = 0;

        // DataBindings[0] is the Text binding added in RefreshDataBindings; that method sets the
        // radio buttons only after adding the bindings, so the binding exists when this runs.
        tbRotX.DataBindings[0].ReadValue();
        tbRotY.DataBindings[0].ReadValue();
        tbRotZ.DataBindings[0].ReadValue();
      }
      catch (Exception ex)
      {
        FormMain.ShowException(ex);
      }
    }

    private void rbRotY_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        tbRotX.Enabled = tbRotY.Enabled = tbRotZ.Enabled = !((RadioButton)sender).Checked;
        if (!((RadioButton)sender).Checked)
          return;

        TransformationData.RotX = 0;
        TransformationData.RotY = 1;
        TransformationData.RotZ = 0;

        tbRotX.DataBindings[0].ReadValue();
        tbRotY.DataBindings[0].ReadValue();
        tbRotZ.DataBindings[0].ReadValue();
      }
      catch (Exception ex)
      {
        FormMain.ShowException(ex);
      }
    }

    private void rbRotZ_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        tbRotX.Enabled = tbRotY.Enabled = tbRotZ.Enabled = !((RadioButton)sender).Checked;
        if (!((RadioButton)sender).Checked)
          return;

        TransformationData.RotX = 0;
        TransformationData.RotY = 0;
        TransformationData.RotZ = 1;

        tbRotX.DataBindings[0].ReadValue();
        tbRotY.DataBindings[0].ReadValue();
        tbRotZ.DataBindings[0].ReadValue();
      }
      catch (Exception ex)
      {
        FormMain.ShowException(ex);
      }
    }

    private void rbRotCustom_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        // The custom axis boxes are editable only while Custom is selected.
        tbRotX.Enabled = tbRotY.Enabled = tbRotZ.Enabled = ((RadioButton)sender).Checked;
      }
      catch (Exception ex)
      {
        FormMain.ShowException(ex);
      }
    }

    private void bOk_Click(object sender, EventArgs e)
    {
      try
      {
        // Writes each control's value into the data even if the control never validated, then
        // reads it back so the control shows the stored value; a conversion failure throws and is
        // reported below, and the dialog stays open.
        foreach (Binding binding in bindings)
        {
          binding.WriteValue();
          binding.ReadValue();
        }

        // A factor of 0 or -2 is rejected here after the write, and the dialog stays open.
        if (TransformationData.ScaleFactor <= 0)
          throw new Exception("Scale factor must be greater than 0!");

        // Setting the result before closing lets the caller tell Apply from Cancel.
        DialogResult = System.Windows.Forms.DialogResult.OK;
        Close();
      }
      catch (Exception ex)
      {
        FormMain.ShowException(ex);
      }
    }

    private void bCancel_Click(object sender, EventArgs e)
    {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
      Close();
    }

    private void rbMirrorX_CheckedChanged(object sender, EventArgs e)
    {
      // Each mirror radio button writes only when it becomes checked, so the button being
      // unchecked cannot overwrite the new axis.
      if (((RadioButton)sender).Checked)
        TransformationData.MirrorAxis = TransformationData.Axis.X;
    }

    private void rbMirrorY_CheckedChanged(object sender, EventArgs e)
    {
      if (((RadioButton)sender).Checked)
        TransformationData.MirrorAxis = TransformationData.Axis.Y;
    }

    private void rbMirrorZ_CheckedChanged(object sender, EventArgs e)
    {
      if (((RadioButton)sender).Checked)
        TransformationData.MirrorAxis = TransformationData.Axis.Z;
    }
  }
}
