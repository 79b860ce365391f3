/*
 * Builds a CodeDom tree of C# types from calls that describe field definitions, classes, fields,
 * methods and parameters, then writes the tree as one source file. SetFieldDetailsForPart stores
 * definitions by part id, and CreateClass registers each type by name and by part id.
 * CreateClassField and AddMethodParameter resolve a part id against both tables, trying
 * definitions first. GetFieldTypeClass makes each field definition class on first use and shares
 * the name table with CreateClass. Types must exist before their fields and methods, methods
 * before their parameters, and part ids before anything that refers to them; FinalizeSource runs
 * last, completing every registered method and writing the file.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace LpDotNetProxy
{
    public class LpDnpPublisher
    {
        /// <summary>
        /// Tags the constructor that every class gets, so CreateClassField can find it again among
        /// the members; the C# generator names a constructor after its type, not after this tag.
        /// </summary>
        private const string mcConstructorId = "Ctor1";
        /// <summary>
        /// Generic list type used for every member, parameter or return value whose list maximum is
        /// not 1, emitted as MemberList&lt;T&gt;.
        /// </summary>
        private const string mcDaltavoListName = "MemberList";
        /// <summary>
        /// Property of a field value object that holds the plain value; getters read it, and
        /// unvalidated setters and parameter copies write it.
        /// </summary>
        private const string mcDaltavoFieldValueProperty = "Value";
        /// <summary>
        /// Method of a field value object that is called instead of writing Value when validation
        /// is on; string fields pass an encoding as a second argument.
        /// </summary>
        private const string mcSetWithValidationMethodName = "ValidateAndSet";
        private const string mcPropertyChangedEventName = "PropertyChanged";
        private const string mcPropertyChangedNotificationMethodName = "NotifyPropertyChanged";
        private const string mcSessionTypeName = "Session";
        /// <summary>
        /// Name of the Session constructor parameter and of the SetValue helper's parameter; the
        /// member field name mSession is derived from it.
        /// </summary>
        private const string mcSessionLocalVariable = "session";

        /// <summary>
        /// bomName joined to targetDirectory gives the output path, and FinalizeSource adds the .cs
        /// extension. Every type goes into the single VisualDaltavo namespace. validateFieldValues
        /// chooses ValidateAndSet over a plain Value assignment in generated setters and method
        /// bodies.
        /// </summary>
        public LpDnpPublisher(string bomName, string targetDirectory, bool validateFieldValues)
        {
            mCompilationUnit = new CodeCompileUnit();
            mCsPathFileName = Path.Combine(targetDirectory, bomName);
            mNamespace = new CodeNamespace("VisualDaltavo");
            mDaltavoFieldList = new Dictionary<int, LpDnpDaltavoField>();
            mBomTypeClassList = new Dictionary<int, CodeTypeDeclaration>();
            mClassList = new Dictionary<string, CodeTypeDeclaration>();
            mMethodList = new Dictionary<string, LpDnpPublishedMethod>();
            mValidateFieldValues = validateFieldValues;
        }

        /// <summary>
        /// Declares a public type with its tagged constructor and registers it by className and by
        /// partId; a key that is already present makes Dictionary.Add throw ArgumentException.
        /// classType picks the kind ('C' class, 'I' interface, 'S' struct, 'E' enum). bomType 'S'
        /// adds a Session field that is set from a constructor parameter, and 'T' adds change
        /// notification.
        /// </summary>
        public void CreateClass(string className, int partId, char classType, char bomType)
        {
            string typeName;
            CodeTypeDeclaration typeDeclaration;

            // An interface gets an 'I' prefix in the emitted name but is registered under the bare
            // className, so later calls pass "Order" for a type that is emitted as IOrder.
            if (classType == 'I')
            {
                typeName = 'I' + className;
            }
            else
            {
                typeName = className;
            }

            typeDeclaration = new CodeTypeDeclaration(typeName);
            typeDeclaration.TypeAttributes = TypeAttributes.Public;
            typeDeclaration.IsClass = classType == 'C';
            typeDeclaration.IsInterface = classType == 'I';
            typeDeclaration.IsStruct = classType == 'S';
            typeDeclaration.IsEnum = classType == 'E';

            mNamespace.Types.Add(typeDeclaration);
            // The declaration is already in the namespace when these Adds run, so a duplicate name
            // or part id throws after the type was added.
            mClassList.Add(className, typeDeclaration);
            mBomTypeClassList.Add(partId, typeDeclaration);

            CodeConstructor codeCtor = new CodeConstructor();
            codeCtor.Attributes = MemberAttributes.Public;
            codeCtor.Name = mcConstructorId;
            if (bomType == 'S')
            {
                // Turns "session" into "mSession"; AddMethodParameter looks for that literal
                // member name, so the two must stay in step.
                string memberName = 'm' + mcSessionLocalVariable.Substring(0, 1).ToUpper() +
                                    mcSessionLocalVariable.Substring(1);
                CodeTypeReference typeRef = new CodeTypeReference(mcSessionTypeName);

                CodeMemberField member = new CodeMemberField(typeRef, memberName);
                typeDeclaration.Members.Add(member);

                codeCtor.Attributes = MemberAttributes.Public;
                codeCtor.Name = mcConstructorId;

                codeCtor.Parameters.Add(new CodeParameterDeclarationExpression(typeRef, mcSessionLocalVariable));

                CodeStatement statement = new CodeAssignStatement(
                    new CodeVariableReferenceExpression(memberName),
                    new CodeVariableReferenceExpression(mcSessionLocalVariable)
                );

                codeCtor.Statements.Add(statement);
            }

            // Added for every bomType, with no parameter unless bomType is 'S'; CreateClassField
            // later appends field initializers to this constructor.
            typeDeclaration.Members.Add(codeCtor);

            // Only types with bomType 'T' get the PropertyChanged event and the
            // NotifyPropertyChanged method, and only their property setters call it. An interface
            // has the event from INotifyPropertyChanged, so it does not declare it again.
            if (bomType == 'T')
            {
                // The base type is named by its simple name; the System.ComponentModel import
                // added in FinalizeSource resolves it.
                typeDeclaration.BaseTypes.Add("INotifyPropertyChanged");

                CodeMemberEvent propertyChangedEvent = new CodeMemberEvent();
                propertyChangedEvent.Name = mcPropertyChangedEventName;
                propertyChangedEvent.Type = new CodeTypeReference("PropertyChangedEventHandler");
                propertyChangedEvent.Attributes = MemberAttributes.Public;
                if (classType != 'I')
                {
                    typeDeclaration.Members.Add(propertyChangedEvent);
                }

                CodeMemberMethod propertyChangedMethod = new CodeMemberMethod();
                // Private and final, so the generated NotifyPropertyChanged is callable only from
                // within its own type.
                propertyChangedMethod.Attributes = MemberAttributes.Private | MemberAttributes.Final;
                propertyChangedMethod.Name = mcPropertyChangedNotificationMethodName;
                typeDeclaration.Members.Add(propertyChangedMethod);

                // Registered under "Class+NotifyPropertyChanged", the same key form as
                // CreateMethod uses; CreateClassField tests this key to decide whether setters
                // notify, and FinalizeSource calls Generate on it along with the other methods.
                var methodPropertyChanged = new LpDnpPublishedMethod(mcPropertyChangedNotificationMethodName, propertyChangedMethod);
                mMethodList.Add(className + '+' + mcPropertyChangedNotificationMethodName, methodPropertyChanged);

                CodeParameterDeclarationExpression dclPropertyName = new CodeParameterDeclarationExpression();
                dclPropertyName.Name = "propertyName";
                dclPropertyName.Type = new CodeTypeReference(typeof(string));
                dclPropertyName.Direction = FieldDirection.In;

                propertyChangedMethod.Parameters.Add(dclPropertyName);

                // The generated body is if (PropertyChanged != null) PropertyChanged(this, new
                // PropertyChangedEventArgs(propertyName)); the null test skips raising the event
                // when nothing is subscribed.
                CodeExpression condition = new CodeBinaryOperatorExpression(
                                            new CodeVariableReferenceExpression(mcPropertyChangedEventName),
                                            CodeBinaryOperatorType.IdentityInequality,
                                            new CodePrimitiveExpression(null));

                CodeExpression[] args = new CodeExpression[]
                {
                    new CodeThisReferenceExpression(),
                    new CodeObjectCreateExpression(new CodeTypeReference(typeof(PropertyChangedEventArgs)),
                        new CodeVariableReferenceExpression(dclPropertyName.Name)
                    )
                };
                CodeMethodInvokeExpression raiseEventExpression =
                    new CodeMethodInvokeExpression(
                            null,
                            mcPropertyChangedEventName,
                            args
                    );
                CodeConditionStatement invokeStatement = new CodeConditionStatement(
                    condition,
                    new CodeExpressionStatement(raiseEventExpression)
                );

                propertyChangedMethod.Statements.Add(invokeStatement);
            }
        }

        /// <summary>
        /// Adds a member field for a part id to a class from CreateClass, with an optional
        /// property, optional SetValue and SetNillValue helpers, and an initializer in the class
        /// constructor. The part id is looked up first among field definitions and then among
        /// created types; if neither table has it, an exception is thrown before anything is added.
        /// A listMaximum of 1 gives a single value, and any other number, 0 included, gives a
        /// MemberList.
        /// </summary>
        public void CreateClassField(string className, int partId, string name, string propertyExposure,
                                        int listMaximum, bool nillable)
        {
            CodeTypeDeclaration classDeclaration;
            if (!mClassList.TryGetValue(className, out classDeclaration))
            {
                throw new Exception(
                    string.Format("Failed to find class <{0}> for field <{1}>.", className, name));
            }

            name = name.Trim();
            // Example: name " Amount " is trimmed to "Amount", giving the backing field "mAmount"
            // and the property "Amount".
            string localVariableName = 'm' + name;

            CodeMemberField field = null;
            LpDnpDaltavoField daltavoField;
            string baseFieldType = "";
            string baseFieldClassName = "";
            string fieldType = "";
            bool isBom = false;
            bool isList = listMaximum != 1;
            CodeTypeReference classReference = null;
            bool HasBase = false;

            // When a part id is in both tables, the field definition wins.
            if (mDaltavoFieldList.TryGetValue(partId, out daltavoField))
            {
                HasBase = true;
                // fieldType receives the name of the field value class that wraps the value, while
                // type is the plain .NET type that the property exposes.
                Type type = LpDnpMap.MapLpTypeToType(daltavoField.DaltavoType, daltavoField.Length, daltavoField.Decimals, 
                    daltavoField.UnsignedNumber, out fieldType);
                // Creates or reuses the field definition class; the constructor initializer below
                // instantiates it.
                var fieldTypeClass = GetFieldTypeClass(daltavoField, type);
                // This is the simple type name, for example Decimal for System.Decimal, and it
                // resolves through the System import.
                baseFieldType = type.Name;
                baseFieldClassName = fieldTypeClass.Name;

                if (isList)
                {
                    classReference = new CodeTypeReference(mcDaltavoListName,
                        new CodeTypeReference(baseFieldType)
                    );

                    field = new CodeMemberField(classReference, localVariableName);
                }
                else
                {
                    classReference = new CodeTypeReference(baseFieldType);
                    // A single field is stored as its field value class, but its property still
                    // exposes the plain type through Value.
                    field = new CodeMemberField(fieldType, localVariableName);
                }
            }
            else
            {
                CodeTypeDeclaration bomTypeDeclaration;
                // A part id that names a created type gives a member of that type (isBom); its
                // field and its property both use the type's emitted name.
                if (mBomTypeClassList.TryGetValue(partId, out bomTypeDeclaration))
                {
                    HasBase = true;
                    isBom = true;
                    baseFieldType = bomTypeDeclaration.Name;
                    baseFieldClassName = baseFieldType;
                    fieldType = baseFieldType;

                    if (isList)
                    {
                        classReference = new CodeTypeReference(mcDaltavoListName,
                            new CodeTypeReference(baseFieldType)
                        );

                        field = new CodeMemberField(classReference, localVariableName);
                    }
                    else
                    {
                        classReference = new CodeTypeReference(baseFieldType);
                        field = new CodeMemberField(classReference, localVariableName);
                    }
                }
            }

            // HasBase is set only inside the two successful lookups, so reaching here without it
            // means the part id is unknown.
            if (!HasBase)
            {
                throw new Exception(string.Format("Failed to find base type (Part Id = <{0}>) for field <{1}> in class <{2}>.", 
                    partId, name, className));
            }

            classDeclaration.Members.Add(field);

            CodeVariableReferenceExpression codeReference = new CodeVariableReferenceExpression(localVariableName);

            // A null or empty propertyExposure emits no property, but the field, the helpers and
            // the initializer are still added.
            if (!string.IsNullOrEmpty(propertyExposure))
            {
                CodeMemberProperty daltavoProperty = new CodeMemberProperty();
                daltavoProperty.Attributes = MemberAttributes.Public | MemberAttributes.Final;
                daltavoProperty.Name = name;
                daltavoProperty.Type = classReference;

                // Types and lists are returned as the stored object; a single field returns the
                // plain value held inside its wrapper.
                if (isBom || isList)
                {
                    daltavoProperty.GetStatements.Add(new CodeMethodReturnStatement(
                        new CodeVariableReferenceExpression(localVariableName))
                        );
                }
                else
                {
                    daltavoProperty.GetStatements.Add(new CodeMethodReturnStatement(
                        new CodePropertyReferenceExpression(
                            new CodeVariableReferenceExpression(localVariableName), mcDaltavoFieldValueProperty))
                        );
                }

                CodePropertySetValueReferenceExpression valueExpression = new CodePropertySetValueReferenceExpression();

                // The property name is emitted as a quoted snippet, for example
                // NotifyPropertyChanged("Amount"). This one statement object goes into whichever
                // branch runs, so it can be found and removed below.
                var notifyPropertyChanged = new CodeExpressionStatement(
                    new CodeMethodInvokeExpression(
                        new CodeThisReferenceExpression(),
                        mcPropertyChangedNotificationMethodName,
                        new CodeSnippetExpression("\"" + name + "\"")
                    )
                );

                // Every setter first compares with !=, so assigning the current value neither
                // stores nor notifies. Types and lists replace the stored reference.
                if (isBom || isList)
                {
                    CodeConditionStatement condition = new CodeConditionStatement(
                        new CodeBinaryOperatorExpression(
                            new CodePropertySetValueReferenceExpression(),
                            CodeBinaryOperatorType.IdentityInequality,
                            codeReference
                        ),
                        new CodeAssignStatement(codeReference, valueExpression),
                        notifyPropertyChanged
                    );

                    daltavoProperty.SetStatements.Add(condition);
                }
                else
                {
                    if (mValidateFieldValues)
                    {
                        CodeExpression[] validationParameters;

                        // In a property setter the encoding argument of a string field is null;
                        // the SetValue helper below takes it from a Session instead.
                        if (fieldType == "StringField")
                        {
                            validationParameters = new CodeExpression[]
                                {
                                    valueExpression,
                                    new CodePrimitiveExpression(null)
                                };
                        }
                        else
                        {
                            validationParameters = new CodeExpression[] { valueExpression };
                        }

                        // Generated form: if (value != mAmount.Value) {
                        // mAmount.ValidateAndSet(value); NotifyPropertyChanged("Amount"); }.
                        CodeConditionStatement condition = new CodeConditionStatement(
                            new CodeBinaryOperatorExpression(
                                new CodePropertySetValueReferenceExpression(),
                                CodeBinaryOperatorType.IdentityInequality,
                                new CodeFieldReferenceExpression(codeReference, mcDaltavoFieldValueProperty)
                            ),
                            new CodeExpressionStatement(
                                new CodeMethodInvokeExpression(
                                    codeReference,
                                    mcSetWithValidationMethodName,
                                    validationParameters
                                )
                            ),
                            notifyPropertyChanged
                        );

                        daltavoProperty.SetStatements.Add(condition);

                    }
                    else
                    {
                        // Without validation the plain value is written straight into the
                        // wrapper's Value.
                        CodeConditionStatement condition = new CodeConditionStatement(
                            new CodeBinaryOperatorExpression(
                                new CodePropertySetValueReferenceExpression(),
                                CodeBinaryOperatorType.IdentityInequality,
                                new CodeFieldReferenceExpression(codeReference, mcDaltavoFieldValueProperty)
                            ),
                            new CodeAssignStatement(
                                new CodeFieldReferenceExpression(codeReference, mcDaltavoFieldValueProperty),
                                valueExpression
                            ),
                            notifyPropertyChanged
                        );

                        daltavoProperty.SetStatements.Add(condition);
                    }
                }

                // Only a class that declares NotifyPropertyChanged (bomType 'T') calls it.
                if (!mMethodList.ContainsKey(className + '+' + mcPropertyChangedNotificationMethodName))
                {
                    ((CodeConditionStatement)daltavoProperty.SetStatements[0]).TrueStatements.Remove(notifyPropertyChanged);
                }

                // propertyExposure must be at least two characters long: character 0 'G' gives a
                // getter and character 1 'S' gives a setter. A one-character string throws
                // IndexOutOfRangeException. They are set after the statements, since adding
                // statements sets them and setting false clears them.
                daltavoProperty.HasGet = (propertyExposure[0] == 'G');
                // Each setter holds a single condition statement, which is why the removal above
                // can index SetStatements[0].
                daltavoProperty.HasSet = (propertyExposure[1] == 'S');

                classDeclaration.Members.Add(daltavoProperty);
            }

            // The helper is emitted whether or not a property was made; its value parameter has
            // the plain property type, not the wrapper type.
            if (!isList && fieldType == "StringField")
            {
                //
                // Add a set value method with an encoding parameter that defaults to the encoding of the parent structure. 
                //
                CodeMemberMethod setStringValue = new CodeMemberMethod();
                setStringValue.Attributes = MemberAttributes.Public;
                setStringValue.Name = "SetValue" + name;

                // Create the method pararamters.
                setStringValue.Parameters.Add(new CodeParameterDeclarationExpression(classReference, "value"));
                // The caller supplies the Session here, so this helper works on classes that have
                // no mSession field as well.
                setStringValue.Parameters.Add(new CodeParameterDeclarationExpression(mcSessionTypeName, mcSessionLocalVariable));

                setStringValue.Statements.Add(new CodeMethodInvokeExpression(
                                                    codeReference,
                                                    mcSetWithValidationMethodName,
                                                    new CodeExpression[] {
                                                        new CodeVariableReferenceExpression("value"),
                                                        new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(mcSessionLocalVariable), "Encoding") } ));

                classDeclaration.Members.Add(setStringValue);                
            }

            // Only fields and lists have SqlNull; a class member gets no SetNillValue method.
            if (nillable && (isList || !isBom))
            {
                //
                // Add a SetNillValue method to the Bom.
                //
                CodeMemberMethod setNillValue = new CodeMemberMethod();
                setNillValue.Attributes = MemberAttributes.Public;
                setNillValue.Name = "SetNillValue" + name;

                // The generated body is m<Name>.SqlNull = true; for example, SetNillValueAmount
                // sets mAmount.SqlNull.
                CodeAssignStatement assign = new CodeAssignStatement(
                    new CodeFieldReferenceExpression(codeReference, "SqlNull"),
                    new CodePrimitiveExpression(true)
                    );

                setNillValue.Statements.Add(assign);

                classDeclaration.Members.Add(setNillValue);
            }

            CodeConstructor codeCtor = null;
            // Finds the constructor that CreateClass made by its Ctor1 tag; the fallback below
            // adds a tagged one if none is found.
            foreach (CodeTypeMember member in classDeclaration.Members)
            {
                if (member.Name == mcConstructorId)
                {
                    codeCtor = (CodeConstructor)member;
                    break;
                }
            }

            if (codeCtor == null)
            {
                codeCtor = new CodeConstructor();
                codeCtor.Attributes = MemberAttributes.Public;
                codeCtor.Name = mcConstructorId;
                classDeclaration.Members.Add(codeCtor);
            }

            // Initializers are appended in call order, so the constructor builds the members in
            // the order their fields were added.
            CodeStatement codeAssignStatement;
            if (isList)
            {
                CodeExpression[] constructorArgs;

                if (isBom)
                {
                    // Example: listMaximum 10 on a type member gives new MemberList<Order>(10,
                    // null, nillable); a field list passes a new field definition instance instead
                    // of null.
                    constructorArgs = new CodeExpression[]
                    {
                    new CodeSnippetExpression(listMaximum.ToString()),
                    new CodePrimitiveExpression(null),
                    new CodePrimitiveExpression(nillable)
                    };
                }
                else
                {
                    constructorArgs = new CodeExpression[]
                    {
                    new CodeSnippetExpression(listMaximum.ToString()),
                    new CodeObjectCreateExpression(baseFieldClassName),
                    new CodePrimitiveExpression(nillable)
                    };
                }
                

                codeAssignStatement = new CodeAssignStatement(
                    new CodeVariableReferenceExpression(localVariableName),
                    new CodeObjectCreateExpression(classReference,
                            constructorArgs
                    )
                );
            }
            else if (isBom)
            {
                // A single type member is built with its parameterless constructor.
                codeAssignStatement = new CodeAssignStatement(
                    new CodeVariableReferenceExpression(localVariableName),
                    new CodeObjectCreateExpression(classReference)
                );
            }
            else
            {
                // A single field becomes new <fieldType>(new <field definition class>()), so the
                // wrapper starts with its definition.
                codeAssignStatement = new CodeAssignStatement(
                    new CodeVariableReferenceExpression(localVariableName),
                    new CodeObjectCreateExpression(new CodeTypeReference(fieldType),
                        new CodeObjectCreateExpression(baseFieldClassName)
                    )
                );
            }

            codeCtor.Statements.Add(codeAssignStatement);

        }

        /// <summary>
        /// Adds an empty public non-virtual method and registers it under "Class+name" for
        /// AddMethodParameter and FinalizeSource; registering the same key twice makes
        /// Dictionary.Add throw.
        /// </summary>
        public void CreateMethod(string className, string name)
        {
            CodeTypeDeclaration classDeclaration;
            if (!mClassList.TryGetValue(className, out classDeclaration))
            {
                throw new Exception(string.Format("Failed to find class <{0}> for method <{1}>.", className, name));
            }

            CodeMemberMethod methodDeclaration = new CodeMemberMethod();
            methodDeclaration.Attributes = MemberAttributes.Public | MemberAttributes.Final;
            methodDeclaration.Name = name;
            classDeclaration.Members.Add(methodDeclaration);

            // The wrapper collects parameters and the return flag until FinalizeSource calls its
            // Generate.
            var method = new LpDnpPublishedMethod(name, methodDeclaration);
            mMethodList.Add(className + '+' + name, method);
        }

        /// <summary>
        /// Adds one parameter, or the return value, to a method made by CreateMethod, resolving
        /// partId the same way CreateClassField does. A Result direction sets the return type and
        /// declares a returnValue local; other directions add a ref, out or in parameter. Only a
        /// single field parameter gets a wrapper local and is recorded on the method; type and list
        /// parameters are emitted as they are.
        /// </summary>
        public void AddMethodParameter(string classId, string methodName, int partId, string name,
            LpDnpMap.ParameterMapping direction, int listMaximum)
        {
            LpDnpPublishedMethod codeMethod;
            bool isBom = false;
            // classId is the class name that was passed to CreateMethod, which makes the same
            // "Class+method" key.
            bool HasBase = mMethodList.TryGetValue(classId + '+' + methodName, out codeMethod);

            if (!HasBase)
            {
                throw new Exception(string.Format("Failed to find method <{0}> for method parameter <{1}>.",
                    methodName, name));
            }

            CodeMemberMethod methodDeclaration = codeMethod.CodeDomMethod;

            string baseFieldType = "";
            string baseFieldClassName = "";
            LpDnpDaltavoField daltavoField;
            string fieldType = "";

            // As for fields, any listMaximum other than 1, including 0, makes a MemberList.
            bool isList = listMaximum != 1;

            HasBase = mDaltavoFieldList.TryGetValue(partId, out daltavoField);

            if (HasBase)
            {
                Type type = LpDnpMap.MapLpTypeToType(
                                                    daltavoField.DaltavoType, 
                                                    daltavoField.Length,
                                                    daltavoField.Decimals, 
                                                    daltavoField.UnsignedNumber, 
                                                    out fieldType);
                baseFieldClassName = GetFieldTypeClass(daltavoField, type).Name;
                baseFieldType = type.Name;
            }
            else
            {
                CodeTypeDeclaration bomTypeDeclaration;

                HasBase = mBomTypeClassList.TryGetValue(partId, out bomTypeDeclaration);
                if (HasBase)
                {
                    isBom = true;
                    baseFieldType = bomTypeDeclaration.Name;
                    baseFieldClassName = baseFieldType;
                    fieldType = baseFieldType;
                }
            }

            if (!HasBase)
            {
                throw new Exception(string.Format(
                    "Failed to find base type (Part Id = <{0}>) for method parameter <{1}> in method <{2}>.",
                    partId, name, methodName)
                    );
            }

            if (direction == LpDnpMap.ParameterMapping.Result)
            {
                CodeTypeReference returnType;
                CodeExpression[] constructorArgs;

                if (isList)
                {
                    returnType = new CodeTypeReference(mcDaltavoListName,
                            new CodeTypeReference(baseFieldType)
                    );

                    methodDeclaration.ReturnType = returnType;
                    if (isBom)
                    {
                        // A returned list is built with nillable false; a type list holds no
                        // definition instance, while a field list gets a new one.
                        constructorArgs = new CodeExpression[]
                        {
                            new CodeSnippetExpression(listMaximum.ToString()),
                            new CodePrimitiveExpression(null),
                            new CodePrimitiveExpression(false)
                        };
                    }
                    else
                    {
                        constructorArgs = new CodeExpression[]
                        {
                            new CodeSnippetExpression(listMaximum.ToString()),
                            new CodeObjectCreateExpression(baseFieldClassName),
                            new CodePrimitiveExpression(false)
                        };
                    }
                    methodDeclaration.Statements.Add(
                        new CodeVariableDeclarationStatement(
                            returnType,
                            "returnValue",
                            new CodeObjectCreateExpression(
                                returnType,
                                constructorArgs
                            )
                        )
                    );
                }
                else
                {
                    // A scalar return value starts at its type's default value.
                    returnType = new CodeTypeReference(baseFieldType);
                    // A scalar return uses the plain type, not the field value class, so no
                    // wrapper local is made for it.
                    methodDeclaration.ReturnType = returnType;
                    methodDeclaration.Statements.Add(
                        new CodeVariableDeclarationStatement(
                            returnType,
                            "returnValue",
                            new CodeDefaultValueExpression(returnType)
                        )
                    );
                }
                // Only a Result call sets this flag; it marks that the method now declares a
                // returnValue local.
                codeMethod.HasReturnValue = true;
            }
            else
            {
                CodeParameterDeclarationExpression parameter = new CodeParameterDeclarationExpression();
                parameter.Name = name;
                parameter.Type = new CodeTypeReference(baseFieldType);
                if (isList)
                {
                    parameter.Type = new CodeTypeReference(mcDaltavoListName, parameter.Type);
                }

                bool InOrOutDirection = false;

                // None is treated like InOut and gives a ref parameter.
                switch (direction)
                {
                    case LpDnpMap.ParameterMapping.None:
                    case LpDnpMap.ParameterMapping.InOut:
                        parameter.Direction = FieldDirection.Ref;
                        InOrOutDirection = true;
                        break;
                    case LpDnpMap.ParameterMapping.Output:
                        parameter.Direction = FieldDirection.Out;
                        InOrOutDirection = true;
                        break;
                    case LpDnpMap.ParameterMapping.Input:
                        parameter.Direction = FieldDirection.In;
                        break;
                }

                // The parameter keeps the plain or list type; the wrapper exists only as a local
                // inside the body.
                methodDeclaration.Parameters.Add(parameter);

                // A class or a list is passed as it is, with no wrapper local; an out one is
                // assigned its type's default value before the method returns.
                if (isBom || isList)
                {
                    if (parameter.Direction == FieldDirection.Out)
                    {
                        methodDeclaration.Statements.Add(new CodeAssignStatement(
                            new CodeVariableReferenceExpression(name), new CodeDefaultValueExpression(parameter.Type)));
                    }
                    // These parameters are never passed to AddParameter, so only wrapped single
                    // field parameters are recorded on the method.
                    return;
                }

                // The local is the field value class named by fieldType, built on a new instance
                // of the field definition class.
                CodeTypeReference localType = new CodeTypeReference(fieldType);
                // Example: a parameter "amount" gets the local "lAmount".
                string localFieldName = GenerateLocalDaltavoFieldName(name);
                CodeVariableDeclarationStatement declaration = new CodeVariableDeclarationStatement(
                        localType,
                        localFieldName,
                        new CodeObjectCreateExpression(localType,
                                                       new CodeObjectCreateExpression(baseFieldClassName)
                        )
                );

                methodDeclaration.Statements.Add(declaration);

                // An out parameter has no incoming value, so its local keeps its initial state; in
                // and ref arguments are copied into the local here.
                if (parameter.Direction != FieldDirection.Out)
                {
                    CodeVariableReferenceExpression codeReference = new CodeVariableReferenceExpression(localFieldName);
                    CodeVariableReferenceExpression valueReference = new CodeVariableReferenceExpression(name);

                    if (mValidateFieldValues)
                    {
                        CodeExpression[] validationParameters;

                        if (fieldType == "StringField")
                        {
                            // Only a class with bomType 'S' has mSession; elsewhere the encoding
                            // is null, as in property setters.
                            CodeExpression encoding = new CodePrimitiveExpression(null);
                            // Matched by the member name that CreateClass builds, so in a class
                            // with bomType 'S' this emits lAmount.ValidateAndSet(amount,
                            // mSession.Encoding).
                            foreach (CodeTypeMember member in mClassList[classId].Members)
                            {
                                if (member.Name == "mSession")
                                {
                                    encoding = new CodePropertyReferenceExpression(new CodeVariableReferenceExpression("mSession"), "Encoding");
                                }
                            }
                            validationParameters = new CodeExpression[]
                                {
                                    valueReference,
                                    encoding
                                };
                        }
                        else
                        {
                            validationParameters = new CodeExpression[] { valueReference };
                        }
                        var ValidateAndSetExpression = new CodeMethodInvokeExpression(
                                                                        codeReference, 
                                                                        mcSetWithValidationMethodName,
                                                                        validationParameters
                        );

                        methodDeclaration.Statements.Add(ValidateAndSetExpression);
                    }
                    else
                    {
                        // Without validation the argument is written straight into the local's
                        // Value.
                        var assignmentExpression = new CodeAssignStatement(
                                                    new CodeFieldReferenceExpression(codeReference, mcDaltavoFieldValueProperty),
                                                    valueReference);
                        methodDeclaration.Statements.Add(assignmentExpression);
                    }
                }

                // IsOutValue records true for ref and out parameters and false for in parameters.
                codeMethod.AddParameter(new LpDnpPublishedMethodParameter(name, localFieldName, InOrOutDirection));
            }
        }

        /// <summary>
        /// Stores a field definition under partId for later field and parameter lookups; a
        /// duplicate partId throws ArgumentException. Its class is not emitted here but on first
        /// use in GetFieldTypeClass.
        /// </summary>
        public void SetFieldDetailsForPart(int partId, string typeName, LpDnpMap.FieldType daltavoType,
            int length, short decimals, char keyboardShift, string label, string heading1, string heading2, string heading3, object defaultValue,
            string inputAttributes)
        {
            mDaltavoFieldList.Add(partId, new LpDnpDaltavoField(typeName, daltavoType, length, decimals,
                keyboardShift, label, heading1, heading2, heading3, defaultValue, inputAttributes));
        }

        /// <summary>
        /// Returns the type registered under the field definition's name, creating it on the first
        /// call as a public class that derives from DaltavoFieldDefinition and whose constructor
        /// passes every definition setting to the base. A type that CreateClass made with the same
        /// name is returned as it is. Once the class is stored, later calls reuse it and
        /// CreateClass can no longer add that name.
        /// </summary>
        public CodeTypeDeclaration GetFieldTypeClass(LpDnpDaltavoField daltavoField, Type type)
        {
            CodeTypeDeclaration typeDeclaration;

            if (mClassList.ContainsKey(daltavoField.Name))
            {
                typeDeclaration = mClassList[daltavoField.Name];
            }
            else
            {
                typeDeclaration = new CodeTypeDeclaration(daltavoField.Name);
                typeDeclaration.TypeAttributes = TypeAttributes.Public;
                typeDeclaration.BaseTypes.Add("DaltavoFieldDefinition");
                typeDeclaration.IsClass = true;
                mNamespace.Types.Add(typeDeclaration);

                CodeConstructor codeCtor = new CodeConstructor();
                codeCtor.Attributes = MemberAttributes.Public;
                // These arguments are emitted in the order the
                // DaltavoFieldDefinition constructor expects. Reordering them or adding one
                // changes the meaning of the generated call.
                codeCtor.BaseConstructorArgs.Add(
                    new CodeArgumentReferenceExpression("\"" + daltavoField.Name + "\"")
                    );

                // typeof of the plain .NET type that LpDnpMap mapped, for example
                // typeof(System.Decimal).
                codeCtor.BaseConstructorArgs.Add(new CodeTypeOfExpression(new CodeTypeReference(type)));

                // Emitted as an enum member such as DaltavoFieldType.<value name>, so the
                // generated enum must have a member with the same name.
                codeCtor.BaseConstructorArgs.Add(
                        new CodeArgumentReferenceExpression("DaltavoFieldType." + daltavoField.DaltavoType.ToString())
                );

                codeCtor.BaseConstructorArgs.Add(
                    new CodeArgumentReferenceExpression(daltavoField.Length.ToString())
                    );

                codeCtor.BaseConstructorArgs.Add(
                    new CodeArgumentReferenceExpression(daltavoField.Decimals.ToString())
                    );

                // The shift character is wrapped in single quotes to give a char literal.
                codeCtor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression("'" + daltavoField.KeyboardShift + "'"));

                codeCtor.BaseConstructorArgs.Add(new CodePrimitiveExpression(daltavoField.Label));

                // Label and headings go through CodePrimitiveExpression, which emits escaped
                // string literals; ColumnHeadings needs at least three entries.
                codeCtor.BaseConstructorArgs.Add(
                    new CodeArrayCreateExpression("String[]",
                                                   new CodePrimitiveExpression(daltavoField.ColumnHeadings[0]),
                                                   new CodePrimitiveExpression(daltavoField.ColumnHeadings[1]),
                                                   new CodePrimitiveExpression(daltavoField.ColumnHeadings[2])
                    )
                );

                // DefaultValue must not be null, because ToString is called on it. Its text is
                // always emitted as a string literal, escaped like the label and headings.
                codeCtor.BaseConstructorArgs.Add(
                    new CodePrimitiveExpression(
                        daltavoField.DefaultValue.ToString())
                    );

                // Eight boolean flags follow, in the order the base constructor takes them.
                codeCtor.BaseConstructorArgs.Add(new CodePrimitiveExpression(daltavoField.AllowSqlnull));
                codeCtor.BaseConstructorArgs.Add(new CodePrimitiveExpression(daltavoField.UnsignedNumber));
                codeCtor.BaseConstructorArgs.Add(new CodePrimitiveExpression(daltavoField.DatetimeinUTC));
                codeCtor.BaseConstructorArgs.Add(new CodePrimitiveExpression(daltavoField.AllowLowercase));
                codeCtor.BaseConstructorArgs.Add(new CodePrimitiveExpression(daltavoField.AllowNull));
                codeCtor.BaseConstructorArgs.Add(new CodePrimitiveExpression(daltavoField.FullLengthFillCheck));
                codeCtor.BaseConstructorArgs.Add(new CodePrimitiveExpression(daltavoField.ValidateName));
                codeCtor.BaseConstructorArgs.Add(new CodePrimitiveExpression(daltavoField.AllowBlanks));

                typeDeclaration.Members.Add(codeCtor);

                // The field definition class is registered by field name only after its
                // constructor is complete.
                mClassList.Add(daltavoField.Name, typeDeclaration);
            }

            return typeDeclaration;
        }

        public void FinalizeSource()
        {
            // Complete the methods that were being created.
            foreach (KeyValuePair<string, LpDnpPublishedMethod> kvPair in mMethodList)
            {
                // Generate runs before the namespace is added and written, so every method body is
                // finished when the file is produced.
                kvPair.Value.Generate();
            }
            
	        // Generated code names types by their simple names, such as Decimal or
	        // INotifyPropertyChanged, so these imports resolve them.
	        mNamespace.Imports.Add(new CodeNamespaceImport("System"));
	        mNamespace.Imports.Add(new CodeNamespaceImport("System.Collections.Generic"));
	        mNamespace.Imports.Add(new CodeNamespaceImport("System.Text"));
	        mNamespace.Imports.Add(new CodeNamespaceImport("System.ComponentModel"));

            mCompilationUnit.Namespaces.Add(mNamespace);
            
            // Generate the source code
            Microsoft.CSharp.CSharpCodeProvider cp = new Microsoft.CSharp.CSharpCodeProvider();
            // Writes bomName plus .cs into targetDirectory, overwriting any existing file; closing
            // the IndentedTextWriter also closes the StreamWriter inside it.
            IndentedTextWriter w = new IndentedTextWriter(new StreamWriter(mCsPathFileName + ".cs", false));

            CodeGeneratorOptions opt = new CodeGeneratorOptions();
            // C style puts each brace on its own line.
            opt.BracingStyle = "C";

            cp.GenerateCodeFromCompileUnit(mCompilationUnit, w, opt);
            w.Close();
        }

        /// <summary>
        /// Example: "amount" becomes "lAmount". Only the first character is upper-cased, and an
        /// empty or null name gives an empty string.
        /// </summary>
        protected string GenerateLocalDaltavoFieldName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            char[] chars = name.ToCharArray();
            chars[0] = char.ToUpper(chars[0]);
            return 'l' + new string(chars);
        }

        private CodeCompileUnit mCompilationUnit;
        private CodeNamespace mNamespace;
        private string mCsPathFileName;

        /// <summary>
        /// Field definitions by part id, filled by SetFieldDetailsForPart and read by field and
        /// parameter lookups.
        /// </summary>
        private Dictionary<int, LpDnpDaltavoField> mDaltavoFieldList;

        /// <summary>
        /// Types from CreateClass, keyed by part id; this table is searched after
        /// mDaltavoFieldList.
        /// </summary>
        private Dictionary<int, CodeTypeDeclaration> mBomTypeClassList;
        /// <summary>
        /// Types by name: CreateClass types under their bare names, and field definition classes
        /// under the field name.
        /// </summary>
        private Dictionary<string, CodeTypeDeclaration> mClassList;
        /// <summary>
        /// Methods keyed "Class+method", including the NotifyPropertyChanged entries;
        /// FinalizeSource completes each one.
        /// </summary>
        private Dictionary<string, LpDnpPublishedMethod> mMethodList;
        private bool mValidateFieldValues;
    }
}
