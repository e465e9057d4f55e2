/*
 * A serializable bag of four public fields: property name, type text, value text and an integer
 * type code.
 */
using System;

namespace GALLANIX.Moss.RecordRepository.Holder
{
    [Serializable]
    public class FileProperties
    {
        public string propertyName;

        public string propertyType;

        public string propertyValue;



        public int cvformatpropertyType;

    }
}
