/*
 * Records one monitored platform object as four strings: a description, its object type, its
 * identification label and its GUID key. One constructor copies the given values without checks,
 * and the other gives a blank record.
 */
using System;

namespace OPC_SecurityCenter
{
    public class ObjectClass
    {
        public string Description;  // Description of Gateway Security Center
        public string ObjectType;   // Type element of Security Center (ex.: Cameras, Units, Inputs)
        public string ObjectID;     // Identification label Security Center (ex. Unit_T0001)
        public string GUID;         // Lantedor identification key

        /// <summary>
        /// Default Constuctor
        /// </summary>
        public ObjectClass()
        {
            // Every field starts as an empty string, not null, so a blank record can be read or
            // compared without null checks.
            Description = "";
            ObjectType = "";
            ObjectID = "";
            GUID = "";
        }

        /// <summary>
        /// Constructor for Security Center declarations
        /// </summary>
        /// <param name="_Description"></param>
        /// <param name="_ObjectType"></param>
        /// <param name="_ObjectID"></param>
        /// <param name="_GUID"></param>
        public ObjectClass(string _Description, string _ObjectType, string _ObjectID, string _GUID)
        {
            Description = _Description;
            ObjectType = _ObjectType;
            ObjectID = _ObjectID;
            GUID = _GUID;
        }
    }
}
