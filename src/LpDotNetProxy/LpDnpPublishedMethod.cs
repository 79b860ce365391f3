/*
 * Appends the closing statements of a CodeDOM method that forwards to a call. After a blank line,
 * each out parameter is copied back from the Value field of its local variable. Then, if
 * HasReturnValue is set, the method returns its returnValue argument. Add parameters with
 * AddParameter and set HasReturnValue before Generate runs.
 */
using System.Collections.Generic;
using System.CodeDom;

namespace LpDotNetProxy
{
    public class LpDnpPublishedMethod
    {
        const string mcDaltavoFieldValueProperty = "Value";

        string mName;

        List<LpDnpPublishedMethodParameter> mParameters;

        bool mHasReturnValue;

        CodeMemberMethod mCodeDomMethod;

        public LpDnpPublishedMethod(string name, CodeMemberMethod codeDomMethod)
        {
            mName = name;
            mCodeDomMethod = codeDomMethod;

            mParameters = new List<LpDnpPublishedMethodParameter>();
        }

        public CodeMemberMethod CodeDomMethod
        {
            get { return mCodeDomMethod; }
        }

        public bool HasReturnValue
        {
            get { return mHasReturnValue; }
            set { mHasReturnValue = value; }
        }

        public void AddParameter(LpDnpPublishedMethodParameter parameter)
        {
            mParameters.Add(parameter);
        }

        /// <summary>
        /// Generate only appends to the existing Statements, so the body statements must already be
        /// there, and calling it twice appends the copy-back and return twice.
        /// </summary>
        public void Generate()
        {
            mCodeDomMethod.Statements.Add(new CodeSnippetStatement());

            foreach (LpDnpPublishedMethodParameter parm in mParameters)
            {
                if (parm.IsOutValue)
                {
                    // For a parameter named p with local v this emits p = v.Value.
                    CodeAssignStatement assign = new CodeAssignStatement(
                        new CodeVariableReferenceExpression(parm.ParameterName),
                        new CodeFieldReferenceExpression(new CodeVariableReferenceExpression(parm.LocalVariableName), mcDaltavoFieldValueProperty));

                    mCodeDomMethod.Statements.Add(assign);
                }
            }

            if (mHasReturnValue)
            {
                mCodeDomMethod.Statements.Add(new CodeSnippetStatement());

                // Return the return parameter.
                mCodeDomMethod.Statements.Add(new CodeMethodReturnStatement(new CodeArgumentReferenceExpression("returnValue")));
            }


        }
    }
}
