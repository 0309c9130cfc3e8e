/*
 * Constructing the form runs InitializeComponent, which sets its size and CopyRun title.
 */
using System.Windows.Forms;

namespace CopyRun
{
    /// <summary>
    /// Program显示的空窗体，使进程在复制与启动期间拥有一个窗口
    /// </summary>
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
