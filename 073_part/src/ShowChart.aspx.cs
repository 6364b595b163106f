/*
 * A dashboard chart page that reads the user from the session, the connection string from app
 * settings, and the report id and display mode from the query string on every request, before any
 * handler runs. On the first load it either shows a ready-made GIF (isCmb "No") or fills the item
 * list from the DASHBOARD table, which also puts the graph type and report title in the session. A
 * change in cmbSKU draws a line, bar or pie chart from the selected comma-separated values, saves
 * it through TempChartPath and points Image1 at it. The Generate button passes the selected item
 * numbers to CLImport.DashBoard and builds the image URL from a DASHBOARDPATH setting.
 * DrawBarGraph and DrawBarGraphDataSet write the GIF straight to the response instead.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Configuration;
using System.Drawing.Imaging;
using CLImport;



	public partial class ShowChart : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DropDownList cmbSKU;
		protected System.Web.UI.WebControls.ListBox lstItems;
		protected System.Web.UI.WebControls.Button btnGenerate;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl thumbNail;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		private string[] colHeader;
		private string strConn;
		private string reportTitle;
		private string ReportID;
		private string UserID;
		/// <summary>
		/// Compared to the exact text "No" on the first load; any other value, including a missing
		/// one, fills the item list.
		/// </summary>
		private string isCmb;
		#region PageLoad

		protected void Page_Load(object sender, System.EventArgs e)
		{
			UserID =(string) Session["UserId"];
			strConn=ConfigurationSettings.AppSettings["ConnectionString"];
			ReportID=Request.QueryString["Id"];
			isCmb=Request.QueryString["isCmb"];
			// The image is hidden and its URL cleared at the start of every request, so it shows
			// only if a handler later in the same request sets it again.
			Image1.Visible=false;
			Image1.ImageUrl="";
			if(! IsPostBack)
			{
				if(isCmb=="No")
				{
					lstItems.Visible=false;
					btnGenerate.Visible=false;
					Image1.Visible=true;
					Image1.ImageUrl="DashBoard\\"+UserID+"-1.gif";
					return;
				}
				else
					ExcelToCmb();
			}
		}

		#endregion PageLoad

		public DataSet GetData()
		{
			// Fill opens and closes the connection itself, so it is never opened here; a
			// CommandTimeout of 0 lets the procedure run without a time limit.
			OdbcConnection myConnection=new OdbcConnection(strConn);			
			OdbcCommand myCommand=new OdbcCommand();
			myCommand.Connection= myConnection;
			myCommand.CommandText="exec prSalesAnalysis 'ITEM', 'MONTH', '0000000000000012008Dec12100515', '0', '>0', 'SALE', '000000000000001', 0";
			myCommand.CommandTimeout=0;
			OdbcDataAdapter  myDataAdapter=new OdbcDataAdapter();
			DataSet dsTemp=new DataSet();
			myDataAdapter.SelectCommand=myCommand;
			myDataAdapter.Fill(dsTemp);
			return dsTemp;
		}

		/// <summary>
		/// aX holds the labels and aY the values, and both need the same count; the max loop casts
		/// each aY entry with (int), so they must be boxed ints.
		/// </summary>
		public void DrawBarGraph(string strTitle,ArrayList aX,ArrayList aY)
		{
			
			// The width gives each item 85 px plus a 25 px margin, e.g. 4 items make a 365 x 480
			// image whose top 400 px are the ivory plot area.
			int x=85*aX.Count+25,max=0;
			int y=480;
			Bitmap Graph = new Bitmap(x,y);
			Graphics g= Graphics.FromImage(Graph);
			g.FillRectangle(new SolidBrush(Color.White),0,0,x,y);
			g.FillRectangle(new SolidBrush(Color.Ivory),0,0,x,400);
			foreach(object obj in aY)
			{
				int i=(int) obj;
				if(i>max)
					max=i;
			}
			int j=25;
			int iH;
			SolidBrush b= new SolidBrush(Color.FromArgb(70,70,20));
			Font		font =new Font("Arial", 11);
			Font		fData =new Font("Arial", 8);
			Font		fTitle =new Font("Arial", 24);
					
			// Every item is drawn once, 85 px apart.
			for(int i=0;i<aX.Count;i++)

				{


					int c=Convert.ToInt32(aY[i]);
					int m=Convert.ToInt32(max);
					int xSize=Convert.ToInt32(375);
					decimal iValue= c / (decimal)m;
					// Bars are scaled so the largest value is 375 px tall: with max 200, a value
					// of 50 gives 0.25 * 375 = 93.75, which rounds to 94, and the bar is drawn
					// from y 306 down to the 400 px baseline.
					iH=Convert.ToInt32(iValue * Convert.ToInt32(375));
					g.FillRectangle(b, j , 400-iH , 60, iH);
					g.DrawString (aX[i].ToString(), font,  b, j, 400);
					g.DrawString (aY[i].ToString(), fData,  b, j, 400 - iH - 15); 
					j=j+85;
				}
			// The title is centred roughly by allowing 6 px per character to the left of the
			// middle.
			g.DrawString(strTitle,fTitle,b, (x / 2) - (strTitle.Length * 6), 430);
			// The same bitmap is written twice: to the temp file and to the response stream.
			Graph.Save (TempChartPath(), ImageFormat.Gif);
			Graph.Save(Response.OutputStream,ImageFormat.Gif);
			g.Dispose();
			Graph.Dispose();
		}
		/// <summary>
		/// Draws one line per row rather than bars: column 1 names the series in the legend and
		/// columns 2 up to the next-to-last are the points; both loops stop before the last row and
		/// the last column.
		/// </summary>
		public void DrawBarGraphDataSet(string strTitle,DataSet ds)
		{
			
			int Xinterval=35,Xgap=1,MaxHeight=500;
			int yStart=25,xStart=30,yExtend=50;
			int colLenght=ds.Tables[0].Columns.Count;
			int height=0;
			// Image height is 500 + 30 + 50 = 580 px; the x axis is drawn at y 499 and the y axis
			// at x 100.
			int x=MaxHeight+xStart+yExtend;
			Pen	p=new Pen(Color.Black);
			Pen thickLine=new Pen(Color.Black,5);
			Point p1,p2;
			int xPos=Xgap+100;
			int valH;
			int lastX=0;
			string data="";
			string colHeader="";
			SolidBrush b = new SolidBrush(System.Drawing.Color.FromArgb(70,70,20));
			Font	font =new Font("Arial", 8);
			Font	fData =new Font("Arial", 8);
			Font	fType =new Font("Arial", 8);
			
			int maxGraphX=0;
			int maxDataLength=0;
			int maxExtendY=0;
			int height1=0;
			int yLegend=10;

			// The legend column starts at 101 px for each value column beyond four, e.g. 8 columns
			// put it at x 404.
			maxGraphX=(xPos * (ds.Tables[0].Columns.Count-4));
			///get Max Length first from all records to give extra space
			for(int j=0;j<ds.Tables[0].Rows.Count-1;j++)
			{
				for(int k=2;k<ds.Tables[0].Columns.Count-1;k++)
				{
					DataRow r= ds.Tables[0].Rows[j];
					int i=int.Parse(r[k].ToString());
					if(i>height)
						height=i;
					data=r[1].ToString();
					if(data.Length>maxDataLength)
					{
						maxDataLength=data.Length;
					}
				}
			}
			// The extra width allows about 3 px per character of the longest series name for the
			// legend text.
			Bitmap Graph = new Bitmap(maxGraphX+maxDataLength*3+100,x);
			Graphics g= Graphics.FromImage(Graph);
			g.FillRectangle(new SolidBrush(Color.White),0,0,maxGraphX+maxDataLength*3+100,x);
			p1 = new System.Drawing.Point(100,0);
			p2 = new System.Drawing.Point(100,MaxHeight);
			g.DrawLine(p, p1, p2);
			p=new Pen(Color.Black);
			p1 = new System.Drawing.Point(100,MaxHeight - 1);
			p2 = new System.Drawing.Point(MaxHeight-1,MaxHeight-1);
			g.DrawLine(p, p1, p2);
			// Seeded from the current millisecond, so each series gets a new random colour on each
			// call.
			Random r1 = new Random(System.DateTime.Now.Millisecond); 
			for(int j=0;j<ds.Tables[0].Rows.Count-1;j++)
			{
				p=new Pen(Color.FromArgb(r1.Next(0,255),r1.Next(0,255),r1.Next(0,255)),2);
				for(int k=2;k<ds.Tables[0].Columns.Count-1;k++)
				{
					DataRow drow= ds.Tables[0].Rows[j];
					data=drow[1].ToString();
					colHeader=ds.Tables[0].Columns[k].ColumnName;
					int c=int.Parse(drow[k].ToString());
					int m=Convert.ToInt32(height);
					int ySize=Convert.ToInt32(MaxHeight-yStart);
					decimal iValue= c / (decimal)m;
					// Heights are scaled against the largest value in all rows over 475 px (500 -
					// 25), so the largest point reaches y 25.
					valH=Convert.ToInt32(iValue * Convert.ToInt32(MaxHeight - yStart));
					// Column 2 only records its height and label; each later column draws a line
					// from the previous point. Points fall 72 px apart, because xPos advances 36
					// px twice per column: the first point is at x 137, the next at 209, then 281.
					if(k!=2)
					{
						p1 = new System.Drawing.Point(lastX,MaxHeight-height1);
						p2 = new System.Drawing.Point(xPos+Xgap+Xinterval,MaxHeight-valH);
						g.DrawLine(p, p1, p2);
						g.DrawString(colHeader,fType, b, xPos + 5, MaxHeight - 2);
						g.DrawString("", fData,  b, xPos, MaxHeight - valH - 15); 
					}
					if(k==2)
					{		
						g.DrawString(colHeader,fType, b,(float)(xPos+5), (float)(MaxHeight));

						g.DrawString("", fData,  b, xPos, MaxHeight - valH - 15); 

					}
					height1=valH;
					xPos=xPos+Xgap+Xinterval;
					lastX=xPos;
					xPos=xPos+Xgap+Xinterval;
				}
				// One legend entry per row: a 5 px tick in the series colour and the row's
				// column-1 text, 10 px below the previous entry.
				p1 = new System.Drawing.Point(maxGraphX,yLegend);
				p2 = new System.Drawing.Point(maxGraphX+5,yLegend);
				g.DrawLine(p, p1, p2);
				g.DrawString(data,fData, b,(float)(maxGraphX+10), (float)(yLegend));
				yLegend=yLegend+10;
				// Keeps the x reached by the last row so that the grid lines below span the full
				// width.
				maxExtendY=xPos;
				xPos=Xgap+100;
			}
			int eX=0;
			// Ten gray grid lines, 50 px apart, from y 0 to y 450.
			for (int i=0;i<10;i++)
			{
				p=new Pen(Color.Gray);
				p1 = new System.Drawing.Point(100,eX);
				p2 = new System.Drawing.Point(maxExtendY,eX);
				g.DrawLine(p, p1, p2);
				eX=eX+50;
			}

			Graph.Save(Response.OutputStream,ImageFormat.Gif);
			g.Dispose();
			Graph.Dispose();
		}
		/// <summary>
		/// Rounds the magnitude up to the next multiple of Amount and keeps the sign: 130 gives
		/// Round(2.6) = 3 and difference -20, so 150; 110 gives difference 10 plus 40, so 150; 100
		/// stays 100; 30 becomes 50; -130 becomes -150; and 0 returns 0.
		/// </summary>
		private double RoundToNextAmount(double number, double Amount)
		{
			double newNumber=0,ExactAmount=0,TempAnswer=0,Difference=0,ExtraAmount=0;
			try
			{
				if(number!=0)
				{
					bool isNegative;

					if(number<0)
					{
						isNegative=true;
						number=number * -1;
					}
					else
						isNegative=false;
					if(number>=Amount)
					{
						TempAnswer=(double)number/Amount;
						// Math.Round rounds halves to even, so 125 with 50 gives 2, a difference
						// of 25, and ends at 150 through the else-if branch.
						newNumber=Math.Round(TempAnswer,0);
						Difference=number-(Amount*newNumber);
						if(Difference<0)
						{
							number=number-Difference;
						}
						else if(Difference!=0)
						{
							ExtraAmount=Amount-Difference;
							number=number+ExtraAmount;
						}
						else
						{
							number=number;
						}
					}
					else if(number<=Amount)
					{
						newNumber=0;
						Difference=number-(Amount*newNumber);
						ExtraAmount=Amount-Difference;
						number=number+ExtraAmount;
					}
					if(isNegative)
					{
						number=number*-1;
					}
				}
			}
			catch(Exception e)
			{

			}
			return number;
		}
		#region Events
		/// <summary>
		/// Fills the item list from the DASHBOARD rows for this user and report, in SERIALNO order.
		/// Column 3 (SERIALNO) is the item number: rows 0 and 1 also store the graph type and report title in
		/// the session, which the chart handlers later read.
		/// </summary>
		private void ExcelToCmb()
		{
			try
			{
				OdbcConnection conn = new OdbcConnection(strConn);
				conn.Open();
				DataSet dsItems =new DataSet();
				// ODBC binds the ? markers by position, so the parameter names are ignored and the
				// order of the two AddWithValue calls matters; a null id is sent as an empty
				// string.
				OdbcDataAdapter dAdapter=new OdbcDataAdapter("SELECT * FROM DASHBOARD WHERE USERID=? AND REPORTID=? ORDER BY SERIALNO", strConn);
				dAdapter.SelectCommand.Parameters.AddWithValue("@USERID", UserID ?? "");
				dAdapter.SelectCommand.Parameters.AddWithValue("@REPORTID", ReportID ?? "");
				dAdapter.SelectCommand.CommandTimeout=0;
				dAdapter.Fill(dsItems);
				conn.Close();
				dAdapter.Dispose();
				DataTable dt= dsItems.Tables[0];
				ListItem li;
				foreach(DataRow dr in dt.Rows)
				{
					// Columns are read by position: 3 is the item number, 4 the display text and 6
					// the stored value, and a non-numeric column 3 throws into the catch below.
					if(int.Parse(dr[3].ToString())==0)
					
						Session["graphType"]=dr[6].ToString();
					if(int.Parse(dr[3].ToString())==1)
						Session["reportTitle"]=dr[6].ToString();

					li=new ListItem();
					li.Text=dr[4].ToString();;
					li.Value=dr[3].ToString();
					lstItems.Items.Add(li);
				}
				// Drops the first row (lowest SERIALNO) from the list once all rows are added;
				// with no rows this throws, and the catch below leaves the list empty.
				lstItems.Items.RemoveAt(0);
			}
			catch(Exception ex)
			{
				// Any failure is discarded, leaving the list as filled so far.
				ex.Message.ToString();
			}
		}
		#endregion Events

		/// <summary>
		/// Item 0's value holds the comma-separated column headers and each other item's value
		/// holds the matching comma-separated numbers, so choosing item 0 draws nothing.
		/// </summary>
		protected void cmbSKU_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string title=cmbSKU.SelectedItem.Text;
			string [] values=cmbSKU.SelectedValue.Split(',');
			string [] colHeader=cmbSKU.Items[0].Value.Split(',');
			if(cmbSKU.SelectedIndex!=0)
			{
				// Session["graphType"] must already be set by ExcelToCmb; a value other than
				// exactly "Line", "Bar" or "Pie" draws nothing.
				if("Line"==Session["graphType"].ToString())
					DrawLineChart(title,values,colHeader);
				if("Bar"==Session["graphType"].ToString())
					DrawBarChart(title,values,colHeader);
				if("Pie"==Session["graphType"].ToString())
					DrawPieChart(title,values,colHeader);
				
				

			}
		}
		/// <summary>
		/// strColHeader needs at least as many entries as strValues, since it is indexed per value.
		/// </summary>
		private void DrawBarChart(string strTitle, string[] strValues, string[] strColHeader)
		{
			int max=0;
			int chartHeight=370;
			Pen blackPen = new Pen(Color.Red);
			Pen	p=new Pen(Color.Black,3);
			Bitmap objBitmap = new Bitmap(1000,chartHeight);
			Graphics objGraphics= Graphics.FromImage(objBitmap);
			objGraphics.FillRectangle(new SolidBrush(Color.White),0,0,1000,chartHeight);
			for(int j=0;j<strValues.Length;j++)
			{
				int i=int.Parse(strValues[j]);
				if(i>max)
					max=i;
			}
			int barX=10;
			int valueSize;
			SolidBrush brush= new SolidBrush(System.Drawing.Color.FromArgb(70,70,20));
			System.Drawing.Font fonts =new System.Drawing.Font("Verdana", 8);
			System.Drawing.Font font =new System.Drawing.Font("Verdana", 8);
			System.Drawing.Font fonttitle=new System.Drawing.Font("Verdana", 10,System.Drawing.FontStyle.Bold );
			for(int i=0;i<strValues.Length;i++)
			{
				int c=Convert.ToInt32(strValues[i]);
				int m=Convert.ToInt32(max);
				int xSize=Convert.ToInt32(275);
				decimal rateValue= c / (decimal)m;
				// Bars are 45 px wide, 55 px apart from x 10, on a baseline at y 300, and the
				// largest is 275 px tall: values 20 and 80 give 0.25 * 275 = 68.75, so the first
				// bar is 69 px.
				valueSize=Convert.ToInt32(rateValue * Convert.ToInt32(275));
				objGraphics.FillRectangle(brush, barX , 300-valueSize , 45	, valueSize);
				objGraphics.DrawString (strColHeader[i], fonts,  brush, barX, 300);
				objGraphics.DrawString (strValues[i], font,  brush, barX, 300 - valueSize - 15); 
				barX=barX+55;
			}
			// The titles start at a third of the final bar position, e.g. 4 bars leave barX at 230
			// and the text at x 76.
			objGraphics.DrawString(strTitle,fonttitle,brush, barX / 3, 320);
			objGraphics.DrawString(((string)Session["reportTitle"]),fonttitle,brush, barX / 3, 335);
			
			objBitmap.Save(TempChartPath(),ImageFormat.Gif);
			
			Image1.Visible=true;

			// This URL names the same treeImgs file that TempChartPath writes.
			Image1.ImageUrl="treeImgs\\"+UserID+ "-"+ReportID +"Temp.gif";


			objGraphics.Dispose();
			objBitmap.Dispose();
		}

		private void DrawLineChart(string strTitle, string[] strValues, string[] strColHeader)
		{Point p1,p2;
			
			int max=0;
			int chartHeight=480;
			Pen blackPen = new Pen(Color.Red);
			Pen	p=new Pen(Color.Black,3);



			Bitmap objBitmap = new Bitmap(1000,chartHeight);
			Graphics objGraphics= Graphics.FromImage(objBitmap);
			objGraphics.FillRectangle(new SolidBrush(Color.White),0,0,1000,chartHeight);
			int oldX=0;
			int oldY=0;
			for(int j=0;j<strValues.Length;j++)
			{
				int i=int.Parse(strValues[j]);
				if(i>max)
					max=i;
			}
			int pointX=0;
			int pointHeight;
			SolidBrush brush= new SolidBrush(System.Drawing.Color.FromArgb(70,70,20));
			System.Drawing.Font fonts =new System.Drawing.Font("Verdana", 8);
			System.Drawing.Font fontValue =new System.Drawing.Font("Verdana", 8);
			System.Drawing.Font fontTitle=new System.Drawing.Font("Verdana", 10,System.Drawing.FontStyle.Bold );


			
			for(int i=0;i<strValues.Length;i++)
			{
				int c=Convert.ToInt32(strValues[i]);
				int m=Convert.ToInt32(max);
				int xSize=Convert.ToInt32(375);
				decimal rateValue= c / (decimal)m;
				// Points are scaled so the largest is 375 px above the y-400 baseline, and point i
				// sits at x 50(i+1).
				pointHeight=Convert.ToInt32(rateValue * Convert.ToInt32(375));
				// Points after the first draw a 3 px marker at the previous point and on the axis
				// below it, then a red segment from there to this point; the labels sit 17 px left
				// of each point.
				if(i!=0)
				{
					
					p1 = new System.Drawing.Point(oldX,400-oldY);
					
					p2 = new System.Drawing.Point(oldX+2,400-oldY);
					
					objGraphics.DrawLine(p, p1, p2);
					p1 = new System.Drawing.Point(oldX,400);
					
					p2 = new System.Drawing.Point(oldX+2,400);
					
					objGraphics.DrawLine(p, p1, p2);

					p1 = new System.Drawing.Point(oldX,400-oldY);
					
					p2 = new System.Drawing.Point(pointX+50,400-pointHeight);
					
					objGraphics.DrawLine(blackPen, p1, p2);

					objGraphics.DrawString (strColHeader[i], fonts, brush, pointX + 33, 403);
					objGraphics.DrawString (strValues[i], fontValue,  brush, pointX + 33, 400 - pointHeight - 15); 
				}
				if(i==0)
				{
					objGraphics.DrawString (strColHeader[i], fonts, brush, pointX + 33, 403);
					objGraphics.DrawString (strValues[i], fontValue,  brush, pointX + 33, 400 - pointHeight - 15); 
				}
				oldY=pointHeight;
				pointX=pointX+50;
				oldX=pointX;
			}
			blackPen=new Pen(Color.Black);
			p1 = new System.Drawing.Point(0,0);
			p2 = new System.Drawing.Point(0,400);
			objGraphics.DrawLine(blackPen, p1, p2);
			blackPen=new Pen(Color.Black);
			p1 = new System.Drawing.Point(0,400);
			p2 = new System.Drawing.Point(pointX,400);
			objGraphics.DrawLine(blackPen, p1, p2);
			int gridLineY=0;
			// Ten gray grid lines, 40 px apart, from y 0 to y 360, as wide as the x axis.
			for(int i=0;i<10;i++)
			{
				p=new Pen(Color.Gray);
				p1 = new System.Drawing.Point(0,gridLineY);
				p2 = new System.Drawing.Point(pointX,gridLineY);
				objGraphics.DrawLine(p, p1, p2);
				gridLineY=gridLineY+40;
			}

			objGraphics.DrawString(strTitle,fontTitle,brush, pointX / 3, 430);
			objGraphics.DrawString(((string)Session["reportTitle"]),fontTitle,brush, pointX / 3, 445);
			
			objBitmap.Save(TempChartPath(),ImageFormat.Gif);
			
			Image1.Visible=true;

			Image1.ImageUrl="treeImgs\\"+UserID+ "-"+ReportID +"Temp.gif";


			objGraphics.Dispose();
			objBitmap.Dispose();
		}

		private void DrawPieChart(string strTitle, string[] strValues, string[] strColHeader)
		{
			int total=0;
			Bitmap b;
			Graphics g;
			int chtWidth  = 500;
			int chtHeight = 400;
			int iter;
			b = new Bitmap (chtWidth, chtHeight);
			g = Graphics.FromImage (b) ;
			Font		fonts =new Font("Verdana", 8);
			/* Clear & set background of the output chart */
			g.Clear (Color.White) ;
			float ptStart = 0 ;
			float tcStart = 0;

			Random r;
			DateTime d=DateTime.Now;
			r=new Random(d.Millisecond);
			// The sum of all values is the full circle.
			for (iter = 0 ; iter <= strValues.Length -1;iter++)
			{
				total=total+int.Parse(strValues[iter]);
			}
			int colory=40;
			for (iter = 0 ; iter <= strValues.Length -1;iter++)
			{
				
				colory=colory+5;
				SolidBrush  b1;

				b1=new SolidBrush(Color.FromArgb(r.Next(0,255), r.Next(0,255), r.Next(0,255)));
				// Each slice sweeps its share of 360 degrees and starts where the last ended:
				// values 1 and 3 give a total of 4, so 90 and 270 degrees.
				ptStart = ((float.Parse(strValues[iter]) / total) * 360);
				

				g.FillPie(b1, 20, 50, 200, 200,tcStart, ptStart) ;
				g.DrawPie(System.Drawing.Pens.Black,20, 50, 200, 200,tcStart, ptStart) ;
				// Zero values get no legend entry but still move the legend 5 px down; drawn
				// entries move it 15 px in all.
				if(int.Parse(strValues[iter])!=0)
				{
					g.FillRectangle(b1,300,colory,10,10);
					g.DrawString(strColHeader[iter],
						fonts,new SolidBrush(System.Drawing.Color.Black),315,colory);
					colory=colory+10;
				}
				
				tcStart = tcStart + ptStart;
			}


			g.DrawString(strTitle, new Font("Verdana", 10), Brushes.Black, new PointF(5, 5));
			


			b.Save(TempChartPath(),ImageFormat.Gif);
			
			Image1.Visible=true;

			Image1.ImageUrl="treeImgs\\"+UserID+ "-"+ReportID +"Temp.gif";

             
				g.Dispose();
				b.Dispose();


           }
		protected void btnGenerate_Click(object sender, System.EventArgs e)
		{ 
			
			Image1.Dispose();
			if (lstItems.SelectedIndex !=-1)
			{
				CLImport.DashBoard GenGraph = new CLImport.DashBoard("ShowSingleGraph");

				// The selected values are joined with commas and the trailing comma is cut, e.g.
				// items 2 and 5 give "2,5"; the SelectedIndex check guarantees at least one, so
				// Remove never sees an empty string.
				int[] indexes=lstItems.GetSelectedIndices();
				string listItem="";
				foreach (ListItem li in lstItems.Items)
				{
					if (li.Selected==true)
					{
						listItem=listItem+li.Value+",";
					}
 				}
				listItem=listItem.Remove(listItem.Length-1,1);
				GenGraph.GenerateCharts(UserID,ReportID,listItem);
					Image1.Visible=true;
				OdbcConnection conn = new OdbcConnection(strConn);
				conn.Open();
				OdbcCommand cmd = new OdbcCommand();
					
				
					
				OdbcDataReader myReader;
					string path="";
					string saveCmd="select Name from settings where id='DASHBOARDPATH'";
					cmd = new OdbcCommand(saveCmd, conn);
					myReader = cmd.ExecuteReader();
					// If several settings rows match, the last one read wins; with none, the path
					// stays empty and the URL is relative.
					while(myReader.Read())
					{
						path = (myReader["Name"].ToString());
						
					}
					myReader.Close();
					conn.Close();
					// This file name has a hyphen before "Temp", unlike the one written to
					// treeImgs by TempChartPath.
					Image1.ImageUrl=path+UserID+ "-"+ReportID +"-Temp.gif";
			}
				// Response.Write sends this script before the page markup.
				Response.Write("<script language='javascript' type='text/javascript'> {window.reload(false); }</script>");
		}

		protected void lstItems_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Image1.Dispose();
		}

		/// <summary>
		/// Builds treeImgs\{UserID}-{ReportID}Temp.gif under the mapped folder and throws HTTP 400
		/// when the resolved file is not directly in that folder. A ReportID such as "..\x"
		/// resolves into the parent folder and fails this check; a null id adds nothing to the
		/// name.
		/// </summary>
		private string TempChartPath()
		{
			string baseDir=System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath("treeImgs\\"));
			// The trailing separator stops a file name from being added to the folder name, and
			// TrimEnd removes it again for the comparison with GetDirectoryName, which has none.
			if(!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				baseDir=baseDir+System.IO.Path.DirectorySeparatorChar;
			string filePath=System.IO.Path.GetFullPath(baseDir+UserID+ "-"+ReportID +"Temp.gif");
			if(!string.Equals(System.IO.Path.GetDirectoryName(filePath),baseDir.TrimEnd(System.IO.Path.DirectorySeparatorChar),StringComparison.OrdinalIgnoreCase))
				throw new HttpException(400,"Invalid report id.");
			return filePath;
		}
	}
