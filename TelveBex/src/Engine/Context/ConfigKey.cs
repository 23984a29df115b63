/*
 * Holds one named setting with a declared type, plus enabled and display flags, and raises
 * OnValueChanged after a stored value or any change to Name, Enabled or Display. Every write goes
 * through TrySetValue, which keeps a value only when it is non-null and its runtime type equals
 * the declared type exactly. A rejected value leaves the old value in place and sets the error
 * flag. Every typed getter calls CheckGetValue first, so it throws instead of returning a stale or
 * wrongly typed value.
 */
using System;

namespace TelveBex.Engine.Context {
    public class ConfigKey {
        public delegate void OnValueChangedHandler(Object Sender);

        public event OnValueChangedHandler OnValueChanged;

        private String _sKeyName = String.Empty;
        private Object _Value = null;
        private Type _oKeyType = typeof(String);
        private bool _bEnabled = true;
        private bool _bDisplay = true;
		private bool _bHasError = false;
        public ConfigKey() {
            // Starts as an empty string, which matches the default declared type String until
            // InitKey changes it.
            _Value = String.Empty;
        }

        // Initialization
		public void InitKey(String sKeyName, Object oKeyValue, bool bKeyEnabled, bool bKeyDisplay, Type tKeyType) {
			this._sKeyName = sKeyName;
			this._oKeyType = tKeyType;
			this._bEnabled = bKeyEnabled;
			this._bDisplay = bKeyDisplay;

			// InitKey stores the value without raising OnValueChanged; a null or mismatched
			// initial value leaves the error flag set, so every later read throws until a valid
			// value is written.
			TrySetValue(oKeyValue);
        }

		#region Property Handlers

		public String Name {
			get {
				if (_sKeyName == null)
					return String.Empty;
				return _sKeyName;
			}
			set {
				_sKeyName = value;
				if (OnValueChanged != null)
					OnValueChanged(this);
			}
		}

		public Object Value {
			get {
				CheckGetValue();
				return _Value;
			}
			set {
				InternalSetValue(value);
			}
		}

		public String StringValue {
			get {
				CheckGetValue();
				return _Value.ToString();
			}
			set {
				InternalSetValue(value);
			}
		}

		public bool BooleanValue {
			get {
				CheckGetValue();
				return (bool)_Value;
			}
			set {
				InternalSetValue(value);
			}
		}

		public double DoubleValue {
			get {
				CheckGetValue();
				return (double)_Value;
			}
			set {
				InternalSetValue(value);
			}
		}

		public int IntValue {
			get {
				CheckGetValue();
				return (int)_Value;
			}
			set {
				InternalSetValue(value);
			}
		}

		private void CheckGetValue() {
			if (_bHasError)
				throw new Exception(String.Format("Previous try to set value not suceeded for key {0}", _sKeyName));

            if (_Value == null)
                throw new Exception(String.Format("Value was not set for key {0}", _sKeyName));

            // Compares runtime types exactly, the same way TrySetValue does, so a value of a type
            // derived from the key type is rejected.
            if (_Value.GetType() != _oKeyType)
                throw new Exception(String.Format("Value is of type {0} for key {1}", _oKeyType.FullName, _sKeyName));
		}

		public bool Enabled {
            get { return _bEnabled; }
			set {
				_bEnabled = value;
				if (OnValueChanged != null)
					OnValueChanged(this);
			}
        }

		public bool Display {
            get { return _bDisplay; }
			set {
				_bDisplay = value;
				if (OnValueChanged != null)
					OnValueChanged(this);
			}
        }

		public bool HasError {
			get { return _bHasError; }
			set { _bHasError = false; }
		}

		#endregion

		private void TrySetValue(object oKeyValue) {
            try {
                if (oKeyValue == null) {
					_bHasError = true;
                    return;
                }
                // An exact match is required: for a key of type double, IntValue = 5 boxes an int,
                // fails here and keeps the previous value with the error flag set.
                if (oKeyValue.GetType() != _oKeyType) {
					_bHasError = true;
                    return;
                }
                _Value = oKeyValue;
				_bHasError = false;
            }
            catch {
				_bHasError = true;
            }
        }

		private void InternalSetValue(object oKeyValue) {
            TrySetValue(oKeyValue);
			// The event fires only when the value was stored; a rejected write is signalled by
			// HasError alone.
			if (!_bHasError && OnValueChanged != null)
				OnValueChanged(this);
        }
	}
}
