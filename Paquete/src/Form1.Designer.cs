namespace Paquete
{
    partial class Form1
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label1 = new System.Windows.Forms.Label();
            this.txtDirectorio = new System.Windows.Forms.TextBox();
            this.btExplorar = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtAplicacion = new System.Windows.Forms.TextBox();
            this.btActualizar = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.btSalir = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(233, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Indique el directorio de la aplicación a actualizar";
            // 
            // txtDirectorio
            // 
            this.txtDirectorio.Location = new System.Drawing.Point(253, 13);
            this.txtDirectorio.Name = "txtDirectorio";
            this.txtDirectorio.Size = new System.Drawing.Size(310, 20);
            this.txtDirectorio.TabIndex = 1;
            this.txtDirectorio.Leave += new System.EventHandler(this.txtDirectorio_Leave);
            // 
            // btExplorar
            // 
            this.btExplorar.Location = new System.Drawing.Point(569, 13);
            this.btExplorar.Name = "btExplorar";
            this.btExplorar.Size = new System.Drawing.Size(29, 23);
            this.btExplorar.TabIndex = 2;
            this.btExplorar.Text = "...";
            this.btExplorar.UseVisualStyleBackColor = true;
            this.btExplorar.Click += new System.EventHandler(this.btExplorar_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(189, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Aplicación";
            // 
            // txtAplicacion
            // 
            this.txtAplicacion.Location = new System.Drawing.Point(251, 49);
            this.txtAplicacion.Name = "txtAplicacion";
            this.txtAplicacion.ReadOnly = true;
            this.txtAplicacion.Size = new System.Drawing.Size(100, 20);
            this.txtAplicacion.TabIndex = 4;
            // 
            // btActualizar
            // 
            this.btActualizar.Location = new System.Drawing.Point(251, 87);
            this.btActualizar.Name = "btActualizar";
            this.btActualizar.Size = new System.Drawing.Size(198, 23);
            this.btActualizar.TabIndex = 5;
            this.btActualizar.Text = "Actualizar aplicación";
            this.btActualizar.UseVisualStyleBackColor = true;
            this.btActualizar.Click += new System.EventHandler(this.btActualizar_Click);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(15, 132);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(581, 108);
            this.listBox1.TabIndex = 6;
            // 
            // btSalir
            // 
            this.btSalir.Location = new System.Drawing.Point(521, 253);
            this.btSalir.Name = "btSalir";
            this.btSalir.Size = new System.Drawing.Size(75, 23);
            this.btSalir.TabIndex = 7;
            this.btSalir.Text = "Salir";
            this.btSalir.UseVisualStyleBackColor = true;
            this.btSalir.Click += new System.EventHandler(this.btSalir_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(608, 288);
            this.Controls.Add(this.btSalir);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.btActualizar);
            this.Controls.Add(this.txtAplicacion);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btExplorar);
            this.Controls.Add(this.txtDirectorio);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "Actualización de las aplicaciones A3";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtDirectorio;
        private System.Windows.Forms.Button btExplorar;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtAplicacion;
        private System.Windows.Forms.Button btActualizar;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button btSalir;
    }
}
