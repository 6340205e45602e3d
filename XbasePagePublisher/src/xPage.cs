/*
 * Represents one published page: an ID string, a title, body text, and post and edit times.
 * Default.aspx reads and writes these values through xCommand.
 */
using System;
namespace XbasePagePublisher
{
	/// <summary>
	/// Page ¶¨ÒåÒ»¸öXbaseÒ³Ãæ
	/// </summary>
	public class xPage
	{
		String _id;
		string _title;		
		string _text;
		DateTime _postdate;
		DateTime _editdate;
		public xPage()
		{
			// Each new instance gets a fresh Guid and the current time, so an inserted page
			// already has its ID and PostDate, while EditDate stays DateTime.MinValue until it is
			// set.
			_id=Guid.NewGuid().ToString();
			_postdate=DateTime.Now;
		}
		public string ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id=value;
			}
		}
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title=value;
			}
		}
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text=value;
			}
		}
		public DateTime PostDate
		{
			get
			{
				return _postdate;
			}
			set
			{
				_postdate=value;
			}
		}
		public DateTime EditDate
		{
			get
			{
				return _editdate;
			}
			set
			{
				_editdate=value;
			}
		}
	}
}
