/*
 * Runs a page that polls tag values from an edge runtime through ASP.NET client callbacks and
 * writes user input back to tags. On each callback, RaiseCallbackEvent clears Hid_result and
 * Data_Get fills it with a comma-separated string, which GetCallbackResult then returns. While
 * tagRef_OUT_List is empty, a callback instead runs initialisation and increments a page-open
 * counter tag. The button handlers send run or pause messages, toggle button states, or parse the
 * text boxes and write tags.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using EgWebClr;

namespace WEB_test
{
    public partial class WebSample : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
    {
        //ＤＬＬのAPIクラスのインスタンス
        RTedge.edge_API EGAPI = new RTedge.edge_API();
        /// <summary>
        /// Static, so all page instances in the process share it; each request builds a new page
        /// with its own EGAPI.
        /// </summary>
        private static readonly object PageCountLock = new object();

        protected void Page_Load(object sender, EventArgs e)
        {}

        //コールバック
        public void RaiseCallbackEvent(String arg)
        {
            // Cleared first so that a callback where Data_Get returns early answers with an empty
            // string.
            Hid_result.Value = "";
            Data_Get();
        }

        public string GetCallbackResult()
        {
            return Hid_result.Value;
        }
        
        //データ更新
        public void Data_Get()
        {
            // Run state, sent last: 0 when output tags 0 and 1 both read "True", 1 when only tag 0
            // does, 2 otherwise.
            int RUNn=0;
            //Edge応答
            if(EgWeb_API.tagRef_OUT_List.Count==0)
            {
                //初期処理ゥ
                if(EgWeb_API.EgWebInit() != 0)
                {
                    // When initialisation fails, the page counter is left alone and the reply
                    // stays empty.
                    return;
                }

                //ページカウントアップ
                proc_PageCount();
                // This callback sends no values; only callbacks made while tagRef_OUT_List has
                // entries build the value string.
                return;
            }

            // The reply has seven fields: input tags 0–2, output tags 2–4, then the run state. A
            // failed read leaves an empty field, such as ",,". The lists need at least three input
            // and five output entries.
            Hid_result.Value = proc_ValueGet(EgWeb_API.tagRef_IN_List[0].Name);
            Hid_result.Value += "," + proc_ValueGet(EgWeb_API.tagRef_IN_List[1].Name);
            Hid_result.Value += "," + proc_ValueGet(EgWeb_API.tagRef_IN_List[2].Name);

            Hid_result.Value += "," + proc_ValueGet(EgWeb_API.tagRef_OUT_List[2].Name);//ans
            Hid_result.Value += "," + proc_ValueGet(EgWeb_API.tagRef_OUT_List[3].Name);//in1
            Hid_result.Value += "," + proc_ValueGet(EgWeb_API.tagRef_OUT_List[4].Name);//in2


            //応答データ取得
            if(proc_ValueGet(EgWeb_API.tagRef_OUT_List[0].Name) =="True")
            {
                // Output tag 0 gates both buttons, and output tag 1 picks the running or paused
                // states.
                if(proc_ValueGet(EgWeb_API.tagRef_OUT_List[1].Name) =="True")
                {
                    ButtonStart.Enabled = false;
                    ButtonPause.Enabled = true;
                    RUNn = 0;

                }
                else
                {
                    ButtonStart.Enabled = true;
                    ButtonPause.Enabled = false;
                    RUNn = 1;
                }
            }
            else
            {
                ButtonStart.Enabled = false;
                ButtonPause.Enabled = false;
                RUNn = 2;
            }

            Hid_result.Value += "," + RUNn.ToString();//ON/OFF判定


        }

        //ページカウントアップ処理
        protected int proc_PageCount()
        {
            // Returns 0 on success, the read or write status when that call fails, or -1 when
            // parsing or the API throws.
            int ifn_ret=0;
            object vtData=new object();
            string sttag = "SERVICE.EgWebSvr.PageOpenCnt";

            try
            {
                // The tag is read, incremented and written back as two separate calls, so page opens
                // take turns here; two at the same moment would otherwise both write the same count.
                lock (PageCountLock)
                {
                    ifn_ret= EGAPI.EgTagRead( sttag ,ref vtData ,false);
                    if(ifn_ret==0)
                    {
                        // Throws on text that is not a non-negative whole number; the catch below
                        // turns that into -1.
                        UInt32 a = UInt32.Parse(vtData.ToString());
                        //カウントアップ
                        a++;
                        //ＴＡＧ書込
                        ifn_ret = EGAPI.EgTagWrite( sttag , a );
                    }
                }
            }catch (System.Exception excep){
                System.Console.WriteLine (excep.Message);
                ifn_ret = -1;
            }
            return ifn_ret;
        }

        //タグの値を取得する関数
		protected string proc_ValueGet(string sttagname)
		{
			// Gives "" when the read fails, so callers comparing with "True" treat a failed read
			// as not true.
			string sthyoji="";
			int n = -1;
			object vtValue = new object();

			n = EGAPI.EgTagRead( sttagname, ref vtValue, false );
			if (n == 0)
			{
                //成功
                sthyoji = vtValue.ToString();
			}
			return sthyoji;
		}
		
        //タグに値を書込む関数
		protected int proc_ValueSet(string sttagname , Object idata)
		{
			// Passes the API status back unchanged; Button書込_Click ignores it.
			int n = 0;
			//書込
			n = EGAPI.EgTagWrite( sttagname , idata );
			
			return n;
		}

        //タグのコメントを取得する関数
		protected string proc_CommentGet(string sttagname)
		{
			// Gives "" when the property read fails.
			string ret="";
			int n=0;
			object obj = new object();

            n = EGAPI.EgTagGetProperty(sttagname, "Comment", ref obj);
			if(n==0)
			{
                ret=obj.ToString();
			}

			return ret;
		}

        //タグのタイプを取得する関数
		protected string proc_typeGet(string sttagname)
		{
			string ret="";
			int n=0;
			object obj = new object();

            n = EGAPI.EgTagGetProperty(sttagname, "Type", ref obj);
			if(n==0)
			{
				// Maps type codes 1–13 to names, so "10" gives "float"; any other code gives "".
				switch(obj.ToString())
				{
					case "1":		//ＯＰＣ　Boolean
						ret="Boolean";
						break;

					case "2":		//ＯＰＣ　SByte
						ret="SByte";
						break;

					case "3":		//ＯＰＣ　Byte
						ret="Byte";
						break;

					case "4":		//ＯＰＣ　Int16
						ret="Int16";
						break;

					case "5":		//ＯＰＣ　UInt16
						ret="UInt16";
						break;

					case "6":		//ＯＰＣ　Int32
						ret="Int32";
						break;

					case "7":		//ＯＰＣ　UInt32
						ret="UInt32";
						break;

					case "8":		//ＯＰＣ　Int64
						ret="Int64";
						break;

					case "9":		//ＯＰＣ　UInt64
						ret="UInt64";
						break;

					case "10":		//ＯＰＣ　Float
						ret="float";
						break;

					case "11":		//ＯＰＣ　Double
						ret="Double";
						break;

					case "12":		//ＯＰＣ　String
						ret="String";
						break;

					case "13":		//ＯＰＣ　ByteString
						ret="ByteString";
						break;

					default:
						break;
				}
			}
			else
			{
				// A failed property read also shows a message on the page.
				Labelans.Text = "サンプルが起動していません";
			}

			return ret;
		}

        //開始ボタン
        protected void ButtonStart_Click(object sender, EventArgs e)
        {
            //edge処理ゥ接続チェック
            if(proc_ValueGet(EgWeb_API.tagRef_OUT_List[0].Name) !="True")
            {
                // Output tag 0 is not "True", so both buttons are disabled and no message is sent.
                ButtonStart.Enabled =false;
                ButtonPause.Enabled =false;
                return;
            }

            //一時停止無し
            int n = EGAPI.EgMailboxSend( "IoSmpl" , "SERVICE.IoSmpl.Run" , (int)RTedge.EGDEFINE.EGMSG.EM_SERVICE_RUN , new string[]{} );

            // The buttons toggle whatever status n the send returned.
            ButtonStart.Enabled =false;
            ButtonPause.Enabled =true;

        }
        //一時停止ボタン
        protected void ButtonPause_Click(object sender, EventArgs e)
        {
            //edge処理ゥ接続チェック
            if(proc_ValueGet(EgWeb_API.tagRef_OUT_List[0].Name) !="True")
            {
                ButtonStart.Enabled =false;
                ButtonPause.Enabled =false;
                return;
            }

            //一時停止あり
            int n = EGAPI.EgMailboxSend( "IoSmpl" , "SERVICE.IoSmpl.Run" , (int)RTedge.EGDEFINE.EGMSG.EM_SERVICE_PAUSE , new string[]{} );

            ButtonStart.Enabled =true;
            ButtonPause.Enabled =false;

        }

        //停止ボタン
        protected void Button停止_Click(object sender, EventArgs e)
        {
            Button開始.Enabled =true;
            Button停止.Enabled =false;
            // Hidden_Pause1 holds "1" after this stop and "" after Button開始_Click; this class only
            // writes it.
            Hidden_Pause1.Value = "1";
        }
        //再開ボタン
        protected void Button開始_Click(object sender, EventArgs e)
        {
            Button開始.Enabled =false;
            Button停止.Enabled =true;
            Hidden_Pause1.Value = "";

        }

        //ボタン押した時の処理　値の更新
        protected void Button書込_Click(object sender, EventArgs e)
        {
            // Each box is parsed and written on its own, so text like "abc" in TextBoxin1 skips
            // only that tag and still writes the other two.
            int	cnt=0;

            //int
            if(int.TryParse(TextBoxin1.Text,out cnt))
            {
                //書き込み
                proc_ValueSet(EgWeb_API.tagRef_IN_List[0].Name , cnt);
            }

            //double
            double doub=0;
            if(double.TryParse(TextBoxin2.Text,out doub))
            {
                //書き込み
                proc_ValueSet(EgWeb_API.tagRef_IN_List[1].Name , doub);
            }
            
            //float
            float flo=0;
            if(float.TryParse(TextBoxin3.Text,out flo))
            {
                //書き込み
                proc_ValueSet(EgWeb_API.tagRef_IN_List[2].Name , flo);
            }
            

        }


    }
}
