/*
 * Holds an administrator's name and stored password. The install page fills it with a SHA1 hash of
 * the password before inserting it.
 */
using System;
namespace XbasePagePublisher
{
	/// <summary>
	/// Admin ¶¨Òå¹ÜÀíÔ±
	/// </summary>
	public class Admin
	{
		String _adminname;
		String _adminpassword;
		public String AdminName
		{
			get
			{
				return _adminname;
			}
			set
			{
				_adminname=value;
			}
		}
		public String AdminPassword
		{
			get
			{
				return _adminpassword;
			}
			set
			{
				_adminpassword=value;
			}
		}

		
	}
}
