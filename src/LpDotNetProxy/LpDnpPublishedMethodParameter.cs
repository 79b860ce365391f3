/*
 * Holds one recorded method parameter: its name, the name of the local wrapper variable that
 * AddMethodParameter declares for it, and a flag that is true for ref and out parameters.
 */
using System.CodeDom;

namespace LpDotNetProxy
{
    public struct LpDnpPublishedMethodParameter
    {
        /// <summary>
        /// A default instance of this struct has null names and a false flag.
        /// </summary>
        public LpDnpPublishedMethodParameter(string parameterName, string localVariableName, bool isOutValue)
        {
            mParameterName = parameterName;
            mLocalVariableName = localVariableName;
            mIsOutValue = isOutValue;
        }

        public string ParameterName
        {
            get { return mParameterName; }
        }

        public string LocalVariableName
        {
            get { return mLocalVariableName; }
        }

        public bool IsOutValue
        {
            get{ return mIsOutValue; }
        }

        private string mParameterName;
        private string mLocalVariableName;
        private bool mIsOutValue;
    }
}
