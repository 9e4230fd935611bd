namespace ZentaNor.Client.Common.Contracts.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Universal lookup item used by lookups.
    /// </summary>
    public class LookupItem
    {
        /// <summary>
        /// Set once GetHashCode has run and never cleared. From then on, Key and Description refuse
        /// changes, so an item already stored in a hash set or dictionary keeps the hash it was
        /// filed under.
        /// </summary>
        private bool isHashCompiled;

        private string key;

        private string description;

        /// <summary>
        /// Gets or sets lookup item key.
        /// </summary>
        public string Key
        {
            get
            {
                return this.key;
            }

            set
            {
                if (this.isHashCompiled)
                {
                    throw new InvalidOperationException(
                        "Lookup item key can not be changed after hash is compiled");
                }

                this.key = value;
            }
        }

        /// <summary>
        /// Gets or sets lookup item parent value.
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// Gets or sets lookup item parent description value.
        /// </summary>
        public string ParentDescription { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the lookup item has is a hold value.
        /// </summary>
        public bool? Hold { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the lookup item has closed date, or null.
        /// </summary>
        public DateTime? Closed { get; set; }

        /// <summary>
        /// Gets a value indicating whether the lookup item has is closed value.
        /// </summary>
        public bool IsClosed => this.Closed is { } closed && closed <= DateTime.Today.AddDays(1).AddMinutes(-1);

        /// <summary>
        /// Gets or sets lookup item defaulting value.
        /// </summary>
        public string Defaulting { get; set; }

        /// <summary>
        /// Gets or sets lookup item description.
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                if (this.isHashCompiled)
                {
                    throw new InvalidOperationException(
                        "Lookup item description can not be changed after hash is compiled");
                }

                this.description = value;
            }
        }

        /// <summary>
        /// Gets or sets the Dynamic Attribute Fields Id's.
        /// Two-way dependency between lookups and dynamic attributes
        /// The dynamic attribute id the item applies to. This will be in addition to any defined by the item.
        /// </summary>
        public List<int> DynamicAttributes { get; set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            // May return null when Key has not been set.
            return this.Key;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            var other = obj as LookupItem;

            // Equality uses Key and Description with ordinal string comparison, matching the two
            // values GetHashCode hashes. Every other property is ignored.
            return other != null && other.Key == this.Key && other.Description == this.Description;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The flag is set before hashing, so any hash taken freezes the item. The hashed text
            // is Key, a space, then Description; for example, Key "A" with Description "B" hashes
            // "A B".
            this.isHashCompiled = true;
            return (this.Key + " " + this.Description).GetHashCode();
        }
    }
}
