/*
 * A WPF window for viewing, adding and deleting redirect rules held in the SQL table
 * redirectrules_table. On load it applies display settings read through ClassGlobals.BReg, fills
 * the type list with Name and Number, and shows the rules in RulesDG. Adding and deleting each
 * open their own connection from ClassData.BData.DBConnString, run one statement, and then call
 * loadRules so the grid matches the table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows;

namespace SydaTix
{
	public partial class CIDRedirect : Window
	{
		public CIDRedirect()
		{
			this.InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
				{
					base.Topmost = true;
				}
			}
			catch
			{
			}
			try
			{
				// Size and family share one try, so a size that is not a number also leaves the
				// default font family.
				try
				{
					base.FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
					base.FontFamily = new System.Windows.Media.FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
				}
				catch
				{
				}
				try
				{
					panelHeader.Background = ClassGlobals.Globals.themeBrush;
					panelRulesHeader.Background = ClassGlobals.Globals.themeBrush;
					typeCombo.Items.Clear();
					typeCombo.Items.Add("Name");
					typeCombo.Items.Add("Number");
					typeCombo.SelectedItem = "Name";
				}
				catch
				{
				}
				// The inner tries swallow their own errors, so rules still load even if theming or
				// combo setup failed.
				loadRules();
			}
			catch
			{
			}
		}

		/// <summary>
		/// The column aliases Type, Matching and "To Dest" are the names DelButton_Click reads back
		/// from the selected row.
		/// </summary>
		private void loadRules()
		{
			SqlConnection rulesVar_con = new SqlConnection(ClassData.BData.DBConnString);
			try
			{
				rulesVar_con.Open();
				SqlCommand rulesVar_cmd = new SqlCommand
				{
					Connection = rulesVar_con,
					CommandText = "select redtype as Type, redfrom as Matching, redto as \"To Dest\" from redirectrules_table order by redtype, redfrom"
				};
				SqlDataAdapter rulesVar_da = new SqlDataAdapter(rulesVar_cmd);
				DataTable dt = new DataTable("HGIn");
				rulesVar_da.Fill(dt);
				RulesDG.ItemsSource = dt.DefaultView;
				rulesVar_con.Close();
			}
			catch
			{
			}
			finally
			{
				if (rulesVar_con != null)
				{
					((IDisposable)rulesVar_con).Dispose();
				}
			}
		}

		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// All three inputs must be non-empty; a null selection throws here and is reported
				// by the catch below.
				if (!string.IsNullOrEmpty(typeCombo.SelectedItem.ToString()) && !string.IsNullOrEmpty(txtMatchingString.Text) && !string.IsNullOrEmpty(txtRedirectTo.Text))
				{
					using (SqlConnection addVar_con = new SqlConnection(ClassData.BData.DBConnString))
					{
						addVar_con.Open();
						SqlCommand addVar_cmd = new SqlCommand("insert into redirectrules_table(redtype,redfrom,redto) values (@redtype,@redfrom,@redto)", addVar_con);
						addVar_cmd.Parameters.AddWithValue("@redtype", typeCombo.SelectedItem.ToString());
						addVar_cmd.Parameters.AddWithValue("@redfrom", txtMatchingString.Text);
						addVar_cmd.Parameters.AddWithValue("@redto", txtRedirectTo.Text);
						addVar_cmd.ExecuteNonQuery();
					}
					// The text boxes are cleared only after a successful insert, so failed input
					// stays for correction.
					loadRules();
					txtRedirectTo.Text = "";
					txtMatchingString.Text = "";
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message.ToString());
			}
		}

		private void DelButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Only a single selected row is deleted; zero or several selected rows do nothing.
				if (RulesDG.SelectedItems.Count == 1 && MessageBox.Show(this, Properties.Resources.lblDeleteItemQuestion, Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					DataRow dr = ((DataRowView)RulesDG.SelectedItem).Row;
					string rtype = dr["Type"].ToString();
					string rfrom = dr["Matching"].ToString();
					string rto = dr["To Dest"].ToString();
					using (SqlConnection delVar_con = new SqlConnection(ClassData.BData.DBConnString))
					{
						delVar_con.Open();
						// Rows are matched on all three values, so identical duplicate rules are
						// removed together.
						SqlCommand delVar_cmd = new SqlCommand("delete from redirectrules_table where redtype=@redtype and redfrom=@redfrom and redto=@redto", delVar_con);
						delVar_cmd.Parameters.AddWithValue("@redtype", rtype);
						delVar_cmd.Parameters.AddWithValue("@redfrom", rfrom);
						delVar_cmd.Parameters.AddWithValue("@redto", rto);
						delVar_cmd.ExecuteNonQuery();
					}
					loadRules();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message.ToString());
			}
		}
	}
}
