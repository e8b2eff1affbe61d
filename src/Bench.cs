/*
 * Holds one URL's results: load success, latest and previous load time, running average, page
 * size, graph color and every recorded time.
 */
using System;
using System.Drawing;
using System.Collections;

namespace WkNetBench
{
	public class Bench{
		public bool LOAD_OK;
		public string URL;
		public  DateTime DATE;
		public double CON_TIME;//このときのタイム
		public double PCON_TIME;//その前のタイム
		public double CON_AVE;//平均
		public double SIZE;//サイズ
		public Color COLOR;//いろ
		/// <summary>
		/// Boxed doubles, one per completed load; its Count serves as the sample count for CON_AVE.
		/// </summary>
		public ArrayList TIME;//さまざまなタイム
		
		public Bench(string url){
			URL = url;
			LOAD_OK = true;
			CON_AVE = 0;
			CON_TIME = 0;
			PCON_TIME = 0;
			SIZE = 0;
			TIME = new ArrayList();
		}

		public string FormatTime(){
			// "/" in a custom format is the culture's date separator.
			return this.DATE.ToString("yyyy/MM/dd HH:mm:ss");
		}
	}
}
