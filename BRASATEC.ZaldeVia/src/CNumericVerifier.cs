/*
 * Numeric range verifier that also accepts one extra value, NaValue, even outside Min and Max. It
 * serializes NaValue and the Decimal flag next to the base data.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
	[Serializable]
	public class CNumericVerifier : CScriptRangeVerifier
	{
		public string NaValue { get; set; }
		public bool Decimal { get; set; }

		public CNumericVerifier()
		{
		}

		/// <summary>
		/// Reads FieldType, Max and Min by key, plus the two keys GetObjectData adds here. The
		/// implicit base call is the parameterless constructor.
		/// </summary>
		public CNumericVerifier( SerializationInfo info, StreamingContext context )
		{
			this.FieldType	= info.GetString( "FieldType" );
			this.Max		= info.GetString( "Max" );
			this.Min		= info.GetString( "Min" );
			this.NaValue	= info.GetString( "NaValue" );
			this.Decimal	= info.GetBoolean( "Decimal" );
		}

		public override string DefinedValidString
		{
			get
			{
				StringBuilder sb = new StringBuilder( FieldType );
				if( Decimal )
				{
					sb.Append( "\r\nDecimals Allowed" );
				}
				sb.AppendFormat ( "\r\nValue Range: {0}-{1}", UnknownOrValue( Min ), UnknownOrValue( Max ) );
				// NaValue may be null here, since deserialization and the default constructor
				// leave it to the caller.
				if( !string.IsNullOrEmpty( NaValue ) )
				{
					sb.AppendFormat ("\r\nNA Value: {0}", UnknownOrValue( NaValue ) );
				}
				return sb.ToString();
			}
		}

		public override bool Verify( object value )
		{
			// value must be a boxed double; any other type makes the cast throw.
			Debug.Assert( value.GetType() == typeof( double ) );
			return Verify( (double)value );
		}

		public override bool Verify ( double value )
		{
			double doubleVal;
			// A value equal to the parsed NaValue passes before the range check. With NaValue "99"
			// and a range of 1 to 10, a value of 99 verifies.
			if( GlobalMethods.IsDouble( NaValue, out doubleVal, false ) && doubleVal == value ) 
			{ 
				return true;
			}
			return base.Verify( value );
		}

		public override object Clone()
		{
			// A shallow copy, so every field is copied as it stands.
			return this.MemberwiseClone();
		}

		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			base.GetObjectData( info, context );

			info.AddValue( "NaValue", NaValue );
			info.AddValue( "Decimal", Decimal );
		}
	}
}
