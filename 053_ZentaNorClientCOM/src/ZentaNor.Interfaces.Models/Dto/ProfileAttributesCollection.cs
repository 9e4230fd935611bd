using System;
using System.Collections;
using System.Collections.Generic;

using System.Runtime.InteropServices;

using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    /// <summary>
    /// Mutable list of profile attributes for COM callers. Clone gives a separate list that shares
    /// the same attribute objects.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IProfileAttributesCollection))]
    [Guid("A6AF2768-C9E9-4004-8F82-4CCE015C2541")]
    [ProgId("ZentaNor.ProfileAttributesCollection")]
    public class ProfileAttributesCollection : IProfileAttributesCollection, IEnumerable, ICloneable
    {
        private readonly IList<IProfileAttribute> profileAttributes;

        public ProfileAttributesCollection()
        {
            profileAttributes = new List<IProfileAttribute>();
        }

        /// <summary>
        /// Appends to the existing items without clearing them, so calling it twice with the same
        /// list doubles every entry. A null argument leaves the collection unchanged.
        /// </summary>
        public void InitializeFromTextualRepresentation(ICollection<IProfileAttribute> profileAttributesList)
        {
            if (profileAttributesList != null)
            {
                foreach (var profileAttribute in profileAttributesList)
                {
                    profileAttributes.Add(profileAttribute);
                }
            }
        }

        #region Implementation of IEnumerable

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            return profileAttributes.GetEnumerator();
        }

        #endregion

        #region Implementation of IProfileAttributesCollection

        public IProfileAttribute this[int key]
        {
            get => profileAttributes[key];
            // Replaces an existing slot. An index equal to Count throws rather than appending, so
            // use Add to grow the list.
            set => profileAttributes[key] = value;
        }

        /// <summary>
        /// Добавление элемента в коллекцию.
        /// </summary>
        /// <param name="value">
        /// Значение элемента.
        /// </param>
        public void Add(IProfileAttribute value)
        {
            profileAttributes.Add(value);
        }

        /// <summary>
        /// Количество элементов в коллекции.
        /// </summary>
        public int Count => profileAttributes.Count;

        /// <summary>
        /// Метод удаляет элмент из коллекции, который соответствует индексу <paramref name="index"/>
        /// </summary>
        /// <param name="index">
        /// Индекс удаляемого элемента.
        /// </param>
        public void Remove(int index)
        {
            // An out-of-range index throws ArgumentOutOfRangeException. Later items shift down by
            // one, so their indexes change.
            profileAttributes.RemoveAt(index);
        }

        #endregion

        /// <summary>
        /// Shallow copy: adding or removing in the copy leaves this list alone, but the attribute
        /// objects themselves are shared.
        /// </summary>
        public ProfileAttributesCollection Clone()
        {
            ProfileAttributesCollection copy = new ProfileAttributesCollection();
            copy.InitializeFromTextualRepresentation(profileAttributes);
            return copy;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override string ToString()
        {
            string result = string.Empty;

            foreach (var attribute in this.profileAttributes)
            {
                // Entries are joined with no separator between them.
                result += $"Index: {profileAttributes?.IndexOf(attribute)}, ProfileAttribute: {attribute}";
            }

            return result;
        }
    }
}
