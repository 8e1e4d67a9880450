using System;

namespace Extensions.ObservedValue
{
	public class ObservedValue<T>
	{
		private T currentValue;

		/// <summary>
		/// No default handler, so every raise checks for subscribers first.
		/// </summary>
		public event Action OnValueChanged;

		public ObservedValue(T initialValue)
		{
			this.currentValue = initialValue;
		}

		public T Value { 
			get {
				return currentValue;
			}
			set {
				// With a non-null current value, the event fires only when Equals reports a
				// difference.
				if (currentValue != null) {
					if (!currentValue.Equals(value)) {
						currentValue = value;

						if (OnValueChanged != null) {
							OnValueChanged();
						}
					}
				} else {
					// Starting from null, assigning null again stays silent.
					currentValue = value;

					//Invoke event if new value is not null
					if (currentValue != null && OnValueChanged != null) {
						OnValueChanged();
					}
				}
			}
		}

		/// <summary>
		/// Use this method if you don't want to trigger an event
		/// </summary>
		public void SetSilently(T value)
		{
			currentValue = value;
		}
	}
}
