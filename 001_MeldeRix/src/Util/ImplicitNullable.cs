using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace MeldeRix.Util
{
    /// <summary>
    /// A nullable value-type that can be implicitly casted to its underlying type.
    /// It is a workaround for the current limitation of .Net that prevents implict conversion
    /// <see cref="Nullable"/> and the underlying type.
    /// (See http://connect.microsoft.com/VisualStudio/feedback/ViewFeedback.aspx?FeedbackID=99605).
    /// </summary>
    /// <typeparam name="T">The underlying type.</typeparam>
    [Serializable]
    public struct ImplicitNullable<T> : IXmlSerializable where T : struct
    {
        #region Fields
        /// <summary>
        /// default(ImplicitNullable&lt;T&gt;) is empty with v = default(T). GetValueOrDefault() and
        /// the implicit conversion to T return v directly and rely on this.
        /// </summary>
        private bool hasValue;
        private T v;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ImplicitNullable{T}"/> struct.
        /// </summary>
        /// <param name="initValue">The initial value.</param>
        public ImplicitNullable(T initValue)
		{
            v = initValue;
            hasValue = true;
		}
        #endregion

        #region Implicit Operators
        /// <summary>
        /// Performs an implicit conversion from type <typeparamref name="T"/>
        /// to <see cref="ImplicitNullable{T}"/>.
        /// </summary>
        /// <param name="rhs">The right hand side argument.</param>
        /// <returns>An <see cref="ImplicitNullable{T}"/> holding the converted value.</returns>
        public static implicit operator ImplicitNullable<T>(T rhs)
        {
            return new ImplicitNullable<T>(rhs);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="ImplicitNullable{T}"/> to its
        /// underlying type.
        /// </summary>
        /// <param name="rhs">The right hand side argument.</param>
        /// <returns>An instance of the underlying type.</returns>
        public static implicit operator T(ImplicitNullable<T> rhs)
        {
            // Never throws: an empty instance converts to default(T), unlike Value.
            return rhs.GetValueOrDefault();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns a value indicating whether the current instance has a value.
        /// </summary>
		public bool HasValue => hasValue;

		/// <summary>
        /// Gets the value held by the current instance.
        /// </summary>
		public T Value
        {
            get
            {
                if (!hasValue)
                {
                    throw new InvalidOperationException();
				}

				return v;
            }

            // Private, so only ReadXml sets a value after construction.
            private set
            {
                v = value;
                hasValue = true;
            }
        }
        #endregion

        #region IXmlSerializable Members
        // The region header comment was copied verbatim from the .Net documentation
        // (see http://msdn2.microsoft.com/de-de/library/system.xml.serialization.ixmlserializable.aspx).
        //
        // This method is reserved and should not be used. When implementing the IXmlSerializable
        // interface, you should return null (Nothing in Visual Basic) from this method, and instead,
        // if specifying a custom schema is required, apply the XmlSchemaProviderAttribute to the class.
        public XmlSchema GetSchema()
        {
            // v is boxed, so this test depends only on T and gives the same answer whether or not
            // a value is held.
            if (v is IXmlSerializable item)
            {
                return item.GetSchema();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
		/// Generates an instance of the underlying type from its XML representation.
		/// </summary>
		/// <param name="reader">The XmlReader stream from which the instance is deserialized.</param>
		public void ReadXml(XmlReader reader)
        {
            // An empty element is an empty instance, as WriteXml writes it.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            if (v is IXmlSerializable item)
            {
                // item is a boxed copy of v. Reading into it leaves v unchanged, so the result is
                // unboxed back into Value.
                item.ReadXml(reader);
                Value = (T)item;
            }
            else
            {
                // Reads the element text and consumes the end tag. Enum names match
                // case-insensitively. Other types use the invariant culture, so "1.5" reads the
                // same under any locale. Empty text for a numeric T throws FormatException.
                string repr = reader.ReadString();
                reader.ReadEndElement();
                if (typeof(T).IsEnum)
                {
                    Value = (T)Enum.Parse(typeof(T), repr, true);
                }
                else
                {
                    Value = (T)Convert.ChangeType(repr, typeof(T), CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
		/// Converts an instance of the underlying type into its XML representation.
		/// </summary>
		/// <param name="writer">The XmlWriter stream to which the instance is serialized.</param>
		public void WriteXml(XmlWriter writer)
        {
            // An empty instance is written as an empty element and reads back empty.
            if (!hasValue)
            {
                return;
            }

            if (v is IXmlSerializable item)
            {
                item.WriteXml(writer);
            }
            else
            {
                string valString;
                if (typeof(T).IsEnum)
                {
                    // Enum.GetName returns null for a value with no named member, such as a flag
                    // combination; ToString then gives "A, B" or the number, which Enum.Parse reads.
                    valString = Enum.GetName(typeof(T), GetValueOrDefault()) ?? GetValueOrDefault().ToString();
                }
                else
                {
                    valString = (string)Convert.ChangeType(GetValueOrDefault(), typeof(string), CultureInfo.InvariantCulture);
                }

                writer.WriteString(valString);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the value held by the current instance if it has a valid value.
        /// Otherwise a default value is returned.
        /// </summary>
        /// <returns>The instance's value or a default value.</returns>
        public T GetValueOrDefault()
        {
            return v;
        }

        /// <summary>
        /// Gets the value held by the current instance if it has a valid value.
        /// Otherwise the specified value is returned.
        /// </summary>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The instance's value or <paramref name="defaultValue"/>.</returns>
        public T GetValueOrDefault(T defaultValue)
        {
            if (!hasValue)
            {
                return defaultValue;
            }

            return v;
        }

        /// <summary>
        /// Returns the text representation of the current instance.
        /// </summary>
        /// <returns>The text representation of the current instance.</returns>
        public override string ToString()
        {
            if (!hasValue)
            {
                return string.Empty;
            }

            return v.ToString();
        }

		/// <summary>
        /// Returns a hash code for the current instance.
        /// </summary>
        /// <returns>A hash code for the current instance.</returns>
        public override int GetHashCode()
        {
            // All empty instances share hash code 0.
            if (!hasValue)
            {
                return 0;
            }

            return v.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to the current instance.
        /// </summary>
        /// <param name="obj">The <see cref="Object"/> to compare to the current instance.</param>
        /// <returns>true if the specified <see cref="Object"/> is equal to the current instance; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // A held value is compared with obj itself, so obj should be a boxed T; another instance
            // is compared by its value. An empty instance equals only null or another empty one.
            if (obj is ImplicitNullable<T> other) obj = other.hasValue ? (object)other.v : null;
            return (!HasValue && obj == null) ||
                (HasValue && v.Equals(obj));
        }
        #endregion
    }
}
