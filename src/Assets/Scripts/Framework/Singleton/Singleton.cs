using System;
using System.Reflection;

/// <summary>
/// Utility class to easily implement the singleton pattern
/// for any class (avoiding the lack of support for static classes)
/// </summary>
public static class Singleton<T> where T : class {
	private static T m_instance;

	/// <summary>
	/// Created lazily through a parameterless non-public constructor. A public constructor is not
	/// found, because only NonPublic is searched.
	/// </summary>
	public static T Instance {
		get {
			if (m_instance == null) {
				ConstructorInfo c = null;
				
				try {
					c = typeof(T).GetConstructor(
						BindingFlags.Instance | BindingFlags.NonPublic, 
						null, 
						new Type[] {}, 
						null
					);
				}
				catch(Exception e) {
					throw new SingletonException(e);
				}

				// IsAssembly rejects an internal constructor, so only private or protected ones
				// are accepted.
				if (c == null || c.IsAssembly) {
					throw new SingletonException(
						string.Format("A private or protected constructor is missing for '{0}'.", typeof(T).Name)
					);
				}

				m_instance = (T) c.Invoke(null);
			}

			return m_instance;
		}
	}
}

/// <summary>
/// Exception to be thrown when there are any problems in singleton creation
/// in Singleton<T> class
/// </summary>
public class SingletonException : Exception {
	public SingletonException() : base() {}
	public SingletonException(String message) : base(message) {}
	public SingletonException(Exception innerException) : base(null, innerException) {}
	public SingletonException(String message, Exception innerException) : base(message, innerException) {}
}
