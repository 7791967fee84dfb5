using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IXRIRIO.UserInterfaceTerms.Client.Utility.Converters
{
	/// <summary>
	/// ValueConverter used by WPF to inverter a Boolean-Value.
	/// </summary>
	/// <remarks>
	/// This class is used by WPF to inverter a Boolean-Value.
	/// </remarks>
	public class CBooleanValueInverter : IValueConverter
	{
		#region IMPLEMENTIERUNG VON IValueConverter

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A Boolean value contained by the method parameter value.
		/// </returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Überprüfen ob die Convertierung noch durch ein anderen Converter erfolgen soll
			if (parameter is IValueConverter)
			{
				// A converter passed as ConverterParameter is chained with the inversion.
				IValueConverter valueConverter = parameter as IValueConverter;

				// Konstanten Booleanen Wert invertieren
				if (value is Boolean)
				{
					// A bool input is inverted first, then handed to the chained converter.
					Boolean blnValue = !((Boolean)value);

					// Convertierung durchführen
					return valueConverter.Convert(blnValue, targetType, null, culture);
				}
				// Bei nicht konstantem Boolean-Wert beide Converter in Reihe schalten
				else
				{
					// A non-bool input goes through the chained converter first, and its bool
					// result is then inverted.
					object convertedValue = valueConverter.Convert(value, targetType, null, culture);

					// A non-bool result from the chained converter gives UnsetValue, so the
					// binding falls back to its default.
					if (convertedValue is Boolean)
						return !((Boolean)convertedValue);
					else
						return DependencyProperty.UnsetValue;
				}
			}
			else
			{
				// Without a chained converter only bool inputs are inverted; anything else, null
				// included, gives UnsetValue.
				if (value is Boolean)
					return !((Boolean)value);
				else
					return DependencyProperty.UnsetValue;
			}
		}

		/// <summary>
		/// Konvertiert einen Wert. 
		/// </summary>
		/// <param name="value">Der Wert der Zielbindung durch <see cref="Convert"/> erzeugt wird.</param>
		/// <param name="targetType">Der Typ, in den konvertiert werden soll.</param>
		/// <param name="parameter">Der zu verwendende Konvertierungsparameter.</param>
		/// <param name="culture">Die im Converter zu verwendende Kultur.</param>
		/// <returns>
		/// CultureInfo: Ein Wert, in dem die Werts-Eigenschaftsenthalten <see cref="ConvertBack"/> enthalten ist.
		/// </returns>
		/// <exception cref="System.NotSupportedException">
		/// </exception>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only; a TwoWay binding through this converter throws on write-back.
			throw new NotSupportedException();
		}

		#endregion  // IMPLEMENTIERUNG VON IValueConverter
	}
}  // end namespace
