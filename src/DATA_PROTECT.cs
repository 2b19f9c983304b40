/*
 * Holds one int, one float and one long, each paired with a checksum from Crypt.SHA1_HASH over the
 * value's text wrapped in a prefix and suffix taken from the clock when the object is built.
 * Setters store a value and its checksum together. Getters recompute the hash and return 0 when it
 * no longer matches, so a field changed without its setter reads as zero. Every constructor writes
 * all three values through the setters, so each checksum starts out matching.
 */
using UnityEngine;
using System;

public class DATA_PROTECT
{
	private int		_int;
	private float	_float;
	private long	_long;

	private string	__PREFIX__ = "";
	private string	__SUFFIX__ = "";
	private string	_int_checksum = "";
	private string	_float_checksum = "";
	private string	_long_checksum = "";
	
	public DATA_PROTECT()
	{
		// The prefix holds the date and the suffix the time to the millisecond, so instances built
		// at different milliseconds hash the same value differently.
		__PREFIX__ = DateTime.Now.ToString("yyyy:MM:dd");
		__SUFFIX__ = DateTime.Now.ToString("HH:mm:ss.fff");

		INT   = 0;
		FLOAT = 0f;
		LONG  = 0;
	}

	public DATA_PROTECT( int n )
	{
		__PREFIX__ = DateTime.Now.ToString("yyyy:MM:dd");
		__SUFFIX__ = DateTime.Now.ToString("HH:mm:ss.fff");

		INT   = n;
		FLOAT = 0f;
		LONG  = 0;
	}

	public DATA_PROTECT( float n )
	{
		__PREFIX__ = DateTime.Now.ToString("yyyy:MM:dd");
		__SUFFIX__ = DateTime.Now.ToString("HH:mm:ss.fff");

		INT   = 0;
		FLOAT = n;
		LONG  = 0;
	}

	public DATA_PROTECT( long n )
	{
		__PREFIX__ = DateTime.Now.ToString("yyyy:MM:dd");
		__SUFFIX__ = DateTime.Now.ToString("HH:mm:ss.fff");

		INT   = 0;
		FLOAT = 0f;
		LONG  = n;
	}

	public int INT
	{
		get{
			// For example, a value of 5 is hashed as prefix + "5" + suffix and compared with the
			// checksum saved by the setter.
			string	_genuine_checksum = Crypt.SHA1_HASH(__PREFIX__ + _int.ToString() + __SUFFIX__);
			if( _genuine_checksum.Equals(_int_checksum) ){
				return	_int;
			}else{
				//この段階でインチキ検知をして、不正リキャストされたとしても防ぐべきDATAの取得を０にして置く
				return	0;
			}
		}
		set{
			_int = value;
			_int_checksum = Crypt.SHA1_HASH(__PREFIX__ + _int.ToString() + __SUFFIX__);
		}
	}

	public float FLOAT
	{
		get{
			// float.ToString follows the current culture, so the value must format the same way
			// when it is read as when it was set.
			string	_genuine_checksum = Crypt.SHA1_HASH(__PREFIX__ + _float.ToString() + __SUFFIX__);
			if( _genuine_checksum.Equals(_float_checksum) ){
				return	_float;
			}else{
				//この段階でインチキ検知をして、不正リキャストされたとしても防ぐべきDATAの取得を０にして置く
				return	0;
			}
		}
		set{
			_float = value;
			_float_checksum = Crypt.SHA1_HASH(__PREFIX__ + _float.ToString() + __SUFFIX__);
		}
	}

	public long LONG
	{
		get{
			string	_genuine_checksum = Crypt.SHA1_HASH(__PREFIX__ + _long.ToString() + __SUFFIX__);
			if( _genuine_checksum.Equals(_long_checksum) ){
				return	_long;
			}else{
				//この段階でインチキ検知をして、不正リキャストされたとしても防ぐべきDATAの取得を０にして置く
				return	0;
			}
		}
		set{
			_long = value;
			_long_checksum = Crypt.SHA1_HASH(__PREFIX__ + _long.ToString() + __SUFFIX__);
		}
	}



	private void ExitApp()
	{
		Application.Quit();
	}
}
