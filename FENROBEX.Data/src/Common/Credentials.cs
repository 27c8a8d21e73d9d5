using System;

namespace FENROBEX.Data.Common
{
	/// <summary>
	/// Описывает учетные данные 
	/// пользователя имя - пароль.</summary>
	public struct Credentials
	{
		/// <summary>
		/// Атрибуты.
		/// </summary>
		private string _userName;
		private string _password;
		private string _salt;

		/// <summary>
		/// Имя пользователя.
		/// </summary>
		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				_userName = value;
			}
		}

		/// <summary>
		/// Пароль пользователя.
		/// </summary>
		public string Password
		{
			get 
			{ 
				return _password;
			}
			set
			{
				_password = value;
			}
		}

		/// <summary>
		/// Соль для авторизации.
		/// </summary>
		public string Salt
		{
			get
			{
				return _salt;
			}
			set
			{
				_salt = value;
			}
		}

		/// <summary>
		/// Инициализирует новый экземпляр структуры Credentials.</summary>
		/// <param name="userName">
		/// The user name.
		/// </param>
		/// <param name="password">
		/// The password.
		/// </param>
		public Credentials(string userName, string password)
		{
			// Null and empty both become an empty string, so fields are never null after this
			// constructor.
			if (!string.IsNullOrEmpty(userName))
			{
				_userName = userName;
			}
			else
			{
				_userName = string.Empty;
			}

			if (!string.IsNullOrEmpty(password))
			{
				_password = password;
			}
			else
			{
				_password = string.Empty;
			}

			// The two-argument form always has an empty salt.
			_salt = string.Empty;
		}

		/// <summary>
		/// Инициализирует новый экземпляр структуры Credentials.</summary>
		/// <param name="userName">
		/// The user name.
		/// </param>
		/// <param name="password">
		/// The password.
		/// </param>
		/// <param name="salt">
		/// Соль.
		/// </param>
		public Credentials(string userName, string password, string salt)
		{
			if (!string.IsNullOrEmpty(userName))
			{
				_userName = userName;
			}
			else
			{
				_userName = string.Empty;
			}

			if (!string.IsNullOrEmpty(password))
			{
				_password = password;
			}
			else
			{
				_password = string.Empty;
			}

			if (!string.IsNullOrEmpty(salt))
			{
				_salt = salt;
			}
			else
			{
				_salt = string.Empty;
			}
		}

		/// <summary>
		/// Возвращает пустой элемент.</summary>
		public static Credentials Empty
		{
			get
			{
				// IsEmpty() is true for this value.
				return new Credentials(string.Empty, string.Empty);
			}
		}

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Salt is not compared, so credentials that differ only in salt are equal.
            if (!(obj is Credentials))
            {
                return false;
            }

            Credentials temp = (Credentials)obj;
			if (UserName == null || temp.UserName == null)
			{
				if ((UserName != null) || (temp.UserName != null)) return false;
			}
			else
			{
				if (!UserName.Equals(temp.UserName)) return false;
			}

			// Password
			if (Password == null || temp.Password == null)
			{
				if ((Password != null) || (temp.Password != null)) return false;
			}
			else
			{
				if (!Password.Equals(temp.Password)) return false;
			}

			return true;
        }

		/// <inheritdoc />
		public override int GetHashCode()
		{
			// Uses the same fields as Equals, so equal values give equal hashes; null counts as
			// empty.
			return (UserName ?? string.Empty).GetHashCode() + (Password ?? string.Empty).GetHashCode();
		}

		/// <summary>
		/// Проверяет, не заданы ли имя пользователя или пароль.
		/// </summary>
		/// <returns>
		/// Bool.
		/// </returns>
		public bool IsEmpty()
		{
			// True if either field is missing, not only when both are.
			return (string.IsNullOrEmpty(this.UserName) || string.IsNullOrEmpty(this.Password));
		}
	}
}
