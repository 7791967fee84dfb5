using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IXRIRIO.Common
{
	/// <summary>
	/// Base of models and view models that tell bound views of changed properties.
	/// </summary>
	public class CNotifyPropertyChangedObject : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void raisePropertyChangedEvent( string a_strPropertyName )
		{
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( a_strPropertyName ) );
		}

		protected void onPropertyChanged( string a_strPropertyName )
		{
			raisePropertyChangedEvent( a_strPropertyName );
		}

		/// Stores the value and raises PropertyChanged; returns false and raises nothing when the value is unchanged.
		protected bool setProperty<T>( ref T a_field, T a_value, [CallerMemberName] string a_strPropertyName = null )
		{
			if( EqualityComparer<T>.Default.Equals( a_field, a_value ) )
			{
				return false;
			}
			a_field = a_value;
			raisePropertyChangedEvent( a_strPropertyName );
			return true;
		}
	}
}
