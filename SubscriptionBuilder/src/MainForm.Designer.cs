using RulesControls;

namespace SubscriptionBuilder {
    public partial class MainForm : System.Windows.Forms.Form {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private SubscriptionControl subscriptionControl1;
        private ConditionEventRuleChooser conditionEventRuleChooser1;
        private SubscriptionClassChooser subscriptionClassChooser1;
        private ApplicationChooser applicationChooser1;
        private InstanceChooser instanceChooser1;

        public MainForm()
        {
            components = null;
            InitializeComponent();
            instanceChooser1.SelectedChanged
                += applicationChooser1.HandleParentContextChange;
            applicationChooser1.SelectedChanged
                += subscriptionClassChooser1.HandleParentContextChange;
            subscriptionClassChooser1.SelectedChanged
                += conditionEventRuleChooser1.HandleParentContextChange;
            conditionEventRuleChooser1.SelectedChanged
                += subscriptionControl1.HandleParentContextChange;
            instanceChooser1.ParentContext = new Microsoft.SqlServer.Management.Smo.Server(".");
            
        }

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
            this.subscriptionControl1 = new RulesControls.SubscriptionControl();
            this.conditionEventRuleChooser1 = new RulesControls.ConditionEventRuleChooser();
            this.subscriptionClassChooser1 = new RulesControls.SubscriptionClassChooser();
            this.applicationChooser1 = new RulesControls.ApplicationChooser();
            this.instanceChooser1 = new RulesControls.InstanceChooser();
            this.SuspendLayout();
            //
            // subscriptionControl1
            //
            this.subscriptionControl1.Location = new System.Drawing.Point(13, 41);
            this.subscriptionControl1.MinimumSize = new System.Drawing.Size(683, 427);
            this.subscriptionControl1.Name = "subscriptionControl1";
            this.subscriptionControl1.ParentContext = null;
            this.subscriptionControl1.Size = new System.Drawing.Size(683, 427);
            this.subscriptionControl1.TabIndex = 4;
            //
            // conditionEventRuleChooser1
            //
            this.conditionEventRuleChooser1.FormattingEnabled = true;
            this.conditionEventRuleChooser1.Location = new System.Drawing.Point(397, 13);
            this.conditionEventRuleChooser1.Name = "conditionEventRuleChooser1";
            this.conditionEventRuleChooser1.ParentContext = null;
            this.conditionEventRuleChooser1.Size = new System.Drawing.Size(121, 21);
            this.conditionEventRuleChooser1.TabIndex = 3;
            //
            // subscriptionClassChooser1
            //
            this.subscriptionClassChooser1.FormattingEnabled = true;
            this.subscriptionClassChooser1.Location = new System.Drawing.Point(269, 13);
            this.subscriptionClassChooser1.Name = "subscriptionClassChooser1";
            this.subscriptionClassChooser1.ParentContext = null;
            this.subscriptionClassChooser1.Size = new System.Drawing.Size(121, 21);
            this.subscriptionClassChooser1.TabIndex = 2;
            //
            // applicationChooser1
            //
            this.applicationChooser1.FormattingEnabled = true;
            this.applicationChooser1.Location = new System.Drawing.Point(141, 13);
            this.applicationChooser1.Name = "applicationChooser1";
            this.applicationChooser1.ParentContext = null;
            this.applicationChooser1.Size = new System.Drawing.Size(121, 21);
            this.applicationChooser1.TabIndex = 1;
            //
            // instanceChooser1
            //
            this.instanceChooser1.FormattingEnabled = true;
            this.instanceChooser1.Location = new System.Drawing.Point(13, 13);
            this.instanceChooser1.Name = "instanceChooser1";
            this.instanceChooser1.ParentContext = null;
            this.instanceChooser1.Size = new System.Drawing.Size(121, 21);
            this.instanceChooser1.TabIndex = 0;
            //
            // MainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(710, 523);
            this.Controls.Add(this.subscriptionControl1);
            this.Controls.Add(this.conditionEventRuleChooser1);
            this.Controls.Add(this.subscriptionClassChooser1);
            this.Controls.Add(this.applicationChooser1);
            this.Controls.Add(this.instanceChooser1);
            this.Name = "MainForm";
            this.Text = "Subscription Builder";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
