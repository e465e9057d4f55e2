/*
 * A serializable pairing of a content type name with its list of Field entries. Reading Fields
 * never yields null: after Fields is set to null, the next read creates, stores and returns a new
 * empty list.
 */
using System;
using System.Collections.Generic;

namespace GALLANIX.Moss.RecordRepository
{
    [Serializable]
    public class ContentType
    {
        private string _contentTypeName;
        private List<Field> _listOfFields;

        public string ContentTypeName
        {
            get
            {
                return _contentTypeName;
            }
            set
            {
                _contentTypeName = value;
            }
        }

        public List<Field> Fields
        {
            get
            {
                if(_listOfFields == null)
                _listOfFields = new List<Field>();

                return _listOfFields;
            }
            set
            {
                _listOfFields = value;
            }
        }

    }
}
