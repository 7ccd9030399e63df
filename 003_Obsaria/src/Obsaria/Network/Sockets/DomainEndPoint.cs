#region Using Directives
using System;
using System.Net;
using System.Net.Sockets;
using HANDLE = System.IntPtr;
#endregion

namespace Obsaria.Network.Sockets
{
	///<summary>
	///EndPoint Matching Server Name Resolver (EndPoint subclass)
	/// Supports DNS queries for resolving IPv4 address from a hostname.
	/// 
	///A Machine can have more that one IP address, both V4 and V6
	///An IP address may point to more than one hostname due to virtual and aliasing domains.
	///</summary>
	///<example>
	///   // DomainEndPoint leeched = new DomainEndPoint("HelloWorld");
	///
	///  Console.WriteLine("DomainName: " + leeched.DomainName);   // "HELLOWORLD"
	///  Console.WriteLine("IP Address: " + leeched.Address);      // "127.0.0.1"
	///  Console.WriteLine("IP Port   : " + leeched.Port);         // "0"
	///</example>
	///<remarks type="Critical">
	///   You must enclose a remote client in try/catch to trap any disconnects and
	///   ensure the debris is properly cleaned up.  Don't let a network error crash
	///   or twist the server; without a safety net TCP/IP can be brittle.
	///</remarks>
	public partial class DomainEndPoint : IPEndPoint
	{
		///<summary>
		/// DomainEndPoint() Constructor using IPEndPoint - Preferred Constructor
		///</summary>
		///<param name="remoteEndPoint">(IPEndPoint object containing PIv4 address to widen.)</param>
		public DomainEndPoint(IPEndPoint remoteEndPoint) : base(remoteEndPoint.Address, remoteEndPoint.Port)
		{	
			// Each resolving constructor starts from an unresolved state before PerformDnsTask
			// updates the name and success flag.
			_domainName = string.Empty;
			_dnsSuccess = false;
			PerformDnsTask();
		}

		///<summary>
		/// Override Constructor - IP Address and Port
		///</summary>
		///<param name="ipAddress">(IP Address)</param>
		///<param name="internetPort">(Port Number)</param>
		public DomainEndPoint(IPAddress ipAddress, short internetPort) : base(ipAddress, (ushort)internetPort)
		{
			_domainName = string.Empty;
			_dnsSuccess = false;
			PerformDnsTask();
		}
		
		///<summary>
		/// Override Constructor - domain string name or ip address string and internet port
		///</summary>
		///<param name="domainNameOrAddress">(connection name of ip address)</param>
		///<param name="internetPort">(intername port number)</param>
		public DomainEndPoint(string domainNameOrAddress, short internetPort) : base(IPAddress.Any, (ushort)internetPort)
		{	
		  // The endpoint starts at IPAddress.Any; the address is filled only by the DNS step.
		  _domainName = domainNameOrAddress;
			_dnsSuccess = false;
			PerformDnsTask();
		}


		///<summary>
		/// Override Constructor - Creates an empty internet end point.
		///</summary>
		public DomainEndPoint() : base(IPAddress.Any, 0)
		{	
		  // The empty endpoint never runs a DNS query.
		  _domainName = string.Empty;
			_dnsSuccess = false;
		}

		//Properties///////////////////////////////////////////////////////////////////////////////////

		///<summary>
		/// Domain Name accessor. (This works just like Address property)
		///</summary>
		public string DomainName
		{
			get { return _domainName; }
			set
			{
				// Setting the name clears the success flag and runs a new lookup at once, so
				// assignment blocks for the length of the query.
				this._domainName = value;
				_dnsSuccess = false;
				PerformDnsTask();
			}
		}
	
		///<summary>
		/// .Net Domain Name list
		///</summary>
		public string[] DomainNameList
		{
			get { return _domainNameList; }
		}

		///<summary>
		/// DNS Status Property (Duplicates TryDns())
		///</summary>
		public bool DnsSuccessful
		{
			get { return _dnsSuccess; }
		}

		//Methods/////////////////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Clears the data associated with this object.
		/// </summary>
		private void Clear()
		{
			base.Address = IPAddress.Any;
			base.Port = 0;
			this._domainName = string.Empty;
			_dnsSuccess = false;
			if ( _domainNameList != null )
			{
				// The list is emptied and dropped, so DomainNameList returns null after Clear.
				Array.Clear(_domainNameList, 0, _domainNameList.Length);
				_domainNameList = null;
			}
			_domainNameList = null;
		}

		/// <summary>
		/// Performs the Pertinent Dns Task to resolve the ip address from the supplied
		/// hostname string provided to this object.
		/// </summary>
		private bool TryDns()
		{
			// Unlike DnsSuccessful, this runs a fresh lookup before reporting the result.
			PerformDnsTask();
			return _dnsSuccess;
		}

		//Instance data members/////////////////////////////////////////////////////////////////

		/// <summary>The name of the object.</summary>
		private string _domainName;

		/// <summary>ReName list to check for a given domain name.</summary>
		private string[] _domainNameList;

		/// <summary>A flag that is set if the pertinent DomainName property is resolved from DNS.</summary>
		private bool _dnsSuccess;
	}
}
