/*
 * Builds a WinForms window that sends one SQL text to a query service by two routes and shows what
 * comes back. The HttpClient button passes only the server and SQL boxes to
 * CMGlobal.GetDataFromJaldeFen and binds the returned table to the grid. The WebClient button also
 * passes the table list and URL format to QueryByWebClient.QueryTable and shows the returned text
 * in the JSON box. Both handlers send any exception to ShowError, so a failed query leaves the
 * previous result on screen.
 */
using System;
using System.Windows.Forms;

namespace Test.AdoxcWCF
{
    //測試視窗：以HttpClient或WebClient查詢JaldeFen Adoxc服務
    public class Form1 : Form
    {
        private readonly TextBox txtServer = new TextBox { Text = "localhost:8089" };
        private readonly TextBox txtSQL = new TextBox { Multiline = true, Height = 60, ScrollBars = ScrollBars.Vertical };
        private readonly TextBox txtTables = new TextBox();
        /// <summary>
        /// Read only by the WebClient button; the HttpClient route never sees this box or the
        /// Tables box.
        /// </summary>
        private readonly TextBox txtUrlFormat = new TextBox { Text = "http://{0}/JaldeFenAdox/AdoxcService.svc/QueryTable" };
        private readonly DataGridView gridResult = new DataGridView { Height = 150, ReadOnly = true };
        private readonly TextBox txtJson = new TextBox { Multiline = true, ReadOnly = true, Height = 150, ScrollBars = ScrollBars.Both };

        public Form1()
        {
            Text = "Test.AdoxcWCF";
            Width = 640;
            Height = 560;
            Button btnHttpClient = new Button { Text = "HttpClient", AutoSize = true };
            Button btnWebClient = new Button { Text = "WebClient", AutoSize = true };
            btnHttpClient.Click += btnHttpClient_Click;
            btnWebClient.Click += btnWebClient_Click;

            //左欄標籤或按鈕，右欄輸入或結果
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            // The first column sizes to its widest label or button, and the second takes all
            // remaining width.
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            AddRow(layout, new Label { Text = "Server (host[:port])", AutoSize = true }, txtServer);
            AddRow(layout, new Label { Text = "SQL", AutoSize = true }, txtSQL);
            AddRow(layout, new Label { Text = "Tables (, or ;)", AutoSize = true }, txtTables);
            AddRow(layout, new Label { Text = "URL format", AutoSize = true }, txtUrlFormat);
            AddRow(layout, btnHttpClient, gridResult);
            AddRow(layout, btnWebClient, txtJson);
            Controls.Add(layout);
        }

        /// <summary>
        /// With two columns, each pair of added controls fills one row, so the order of AddRow
        /// calls sets the row order.
        /// </summary>
        private static void AddRow(TableLayoutPanel layout, Control left, Control right)
        {
            // Anchoring left and right stretches the control across its column as the window is
            // resized.
            right.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            layout.Controls.Add(left);
            layout.Controls.Add(right);
        }

        /// <summary>
        /// The handler must be async void to match the Click event, so the catch is needed here;
        /// nothing awaits this method to receive an exception.
        /// </summary>
        private async void btnHttpClient_Click(object sender, EventArgs e)
        {
            try
            {
                gridResult.DataSource = await CMGlobal.GetDataFromJaldeFen(txtServer.Text, txtSQL.Text);
            }
            catch (Exception ex)
            {
                // On this route the tests expect a service error as AdoxcServiceException and an
                // HTTP failure as HttpRequestException, so the title tells them apart.
                ShowError(ex);
            }
        }

        private void btnWebClient_Click(object sender, EventArgs e)
        {
            try
            {
                // The call is synchronous, so the window does not respond until the service
                // answers.
                txtJson.Text = new QueryByWebClient().QueryTable(txtServer.Text, txtSQL.Text, txtTables.Text, txtUrlFormat.Text);
            }
            catch (Exception ex)
            {
                // Here a service error arrives as a plain Exception, so its title cannot be told
                // apart from other failures.
                ShowError(ex);
            }
        }

        //例外類型作標題，以區分服務錯誤與HTTP錯誤
        private static void ShowError(Exception ex)
        {
            MessageBox.Show(ex.Message, ex.GetType().Name);
        }
    }
}
