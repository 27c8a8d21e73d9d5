using System;
using System.ComponentModel;

namespace FENROBEX.Data.Common
{
    /// <summary>
    /// Здесь храним значение и его текст.
    /// </summary>
    public class ValueAndDescription<T> : IComparable<ValueAndDescription<T>>
    {
		/// <summary>
		/// Значение.
		/// </summary>
		public T Value { get; set; }

		/// <summary>
		/// Описание.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Будем ли мы отображать это значение.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Сравнение двух элементов.
		/// </summary>
		/// <param name="other">
		/// The other.
		/// </param>
		/// <returns>
		/// The <see cref="int"/>.
		/// </returns>
		public int CompareTo(ValueAndDescription<T> other)
		{
			if (other == null)
			{
				// A null other sorts after this item.
				return -1;
			}

			// Ordinal/culture comparison of Description; a null Description on this instance
			// throws.
			return this.Description.CompareTo(other.Description);
		}
    }
}
