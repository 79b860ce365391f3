using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Text;

namespace VisualDaltavo
{
    /// <summary>
    /// This class describes the primary behavior of an occ in DALTAVO from the .NET side and provides the behavior which
    /// should be common to all lists.
    /// </summary>
    public class MemberList<T> : IEnumerable<T>, IEnumerable
    {

        /// <summary>
        /// The dynamically resizing list.
        /// </summary>
        List<T> mList;

        /// <summary>
        /// Starts at -1 so the first MoveNext lands on entry 0.
        /// </summary>
        int mPosition;

        /// <summary>
        /// The maximum number of entries that can be added to
        /// the list.
        /// </summary>
        int mMaximumEntries;

        /// <summary>
        /// The list definition.
        /// </summary>
        DaltavoFieldDefinition mFieldDefinition;

        /// <summary>
        /// Whether the OCC was defined as nillable.
        /// </summary>
        bool mNillable;

        /// <summary>
        /// The state of the list.
        /// </summary>
        uint mState;

        public MemberList(int maxEntries, DaltavoFieldDefinition fieldDefinition, bool nillable)
        {
            mPosition = -1;
            mMaximumEntries = maxEntries;
            mFieldDefinition = fieldDefinition;
            mNillable = nillable;

            // Small maximums preallocate 100 slots; large ones grow on demand.
            if (maxEntries < 100)
            {
                mList = new List<T>(100);
            }
            else
            {
                mList = new List<T>();
            }
        }
        #region Public Implementation
        
        /// <summary>
        /// The entry at the current position.
        /// </summary>
        public object Current
        {
            // Throws if read before MoveNext or after Reset, because the position is -1.
            get
            {
                return mList[mPosition];
            }
        }

        /// <summary>
        /// This indexer retrieves a value at the specific index.
        /// </summary>
        public T this[int index]
        {
            get
            {
               return mList[index];
            }
            set
            {
                mList[index] = value;
            }
        }


        /// <summary>
        /// Property to set or reset the SqlNull state.
        /// </summary>
        public bool SqlNull
        {
            get
            {
                return ((mState & (uint)SpecialFieldValue.SQLNull) != 0);
            }

            set
            {
                if (value == true)
                {
                    if (!mNillable)
                    {
                        throw new FieldValueValidationException(FieldFormatStatus.SQLNullNotAllowed);
                    }
                    else
                    {
                        mState |= (uint)SpecialFieldValue.SQLNull;
                    }
                }
                else
                {
                    // The bit is toggled off only when set, so clearing twice leaves it cleared.
                    if ((mState & (uint)SpecialFieldValue.SQLNull) != 0)
                    {
                        mState = (mState ^ (uint)SpecialFieldValue.SQLNull);
                    }
                }
            }
        }

        /// <summary>
        /// The number of current entries in the list.
        /// </summary>
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        /// <summary>
        /// This is the maximum specification of the field defined in the partition.
        /// </summary>
        public int MaximumEntries
        {
            get
            {
                return mMaximumEntries;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool MoveNext()
        {
            if (mPosition < (mList.Count - 1))
            {
                mPosition++;
                return true;
            }
            return false;
        }

        public void Reset()
        {
            mPosition = -1;
        }
        
        /// <summary>
        /// This method adds a field value to the list.
        /// </summary>
        public virtual bool Add(T value)
        {
            // Returns false rather than throwing once the maximum entry count is reached.
            if (mList.Count < mMaximumEntries)
            {
                mList.Add(value);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only the entry count is checked; an out-of-range index throws from the list.
        /// </summary>
        public virtual bool Insert(int index, T value)
        {
            if (mList.Count < mMaximumEntries)
            {
                mList.Insert(index, value);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validates and adds the field value to the list. Basically the base Validation method.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual bool ValidateAndAdd(T value)
        {
            if (mList.Count < mMaximumEntries)
            {
                // Validation can throw, and in that case nothing is added. Numbers are written in
                // the invariant culture, whose decimal point is the '.' that validation looks for.
                mFieldDefinition.ValidateField(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));

                mList.Add(value);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validates the text of the value against the string rules under the encoding and adds it;
        /// false means the list is full.
        /// </summary>
        public virtual bool ValidateAndAdd(T value, System.Text.Encoding encoding)
        {
            if (mList.Count < mMaximumEntries)
            {
                mFieldDefinition.ValidateStringField(value.ToString(), encoding);

                mList.Add(value);
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Clear()
        {
            mList.Clear();
        }

        public T[] ToArray()
        {
            return mList.ToArray();
        }
        #endregion
    }
}
