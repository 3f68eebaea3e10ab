/*
 * Builds CodeDOM trees for generated code. The static methods return complete statements: variable
 * declarations initialised with a new object, an array, a primitive, a generic type or a given
 * expression, plus assignments. A TypeInstance wraps one expression. Each instance method returns
 * a new TypeInstance that uses the current expression as its target or left operand, so calls
 * chain into nested expressions while the original stays unchanged. Expression yields the finished
 * tree.
 */
using System;
using System.CodeDom;

namespace PRINELOR.ADA.CommandBuilder
{
    public class TypeInstance
    {
        /// <summary>
        /// Set only in the constructors, so chained calls always build new instances around it.
        /// </summary>
        private readonly CodeExpression mInstanceExpression;

        public TypeInstance(CodeExpression instance)
        {
            mInstanceExpression = instance;
        }

        public TypeInstance(string instanceName)
        {
            // Wraps a variable name, such as one declared by the Build methods, as the start of a
            // chain.
            mInstanceExpression = new CodeVariableReferenceExpression(instanceName);
        }

        public static CodeStatement BuildCreateInstanceStatement(string instanceName, string instanceTypeName)
        {
            // The initialiser is a parameterless new: ("order", "Order") models Order order = new
            // Order();.
            return new CodeVariableDeclarationStatement() { Type = new CodeTypeReference(instanceTypeName), Name = instanceName, InitExpression = new CodeObjectCreateExpression(instanceTypeName) };
        }

        public static CodeStatement BuildCreateInstanceStatement(string instanceName, Type type)
        {
            return new CodeVariableDeclarationStatement() { Type = new CodeTypeReference(type), Name = instanceName, InitExpression = new CodeObjectCreateExpression(type) };
        }

        public static CodeStatement BuildGetInstanceStatement(string instanceName, string instanceTypeName, CodeExpression getInstanceExpression)
        {
            // The initial value is the given expression, such as the Expression of a Method chain.
            return new CodeVariableDeclarationStatement() { Type = new CodeTypeReference(instanceTypeName), Name = instanceName, InitExpression = getInstanceExpression };
        }

        public static CodeStatement BuildCreateInstanceArrayStatement(string instanceName, Type type, CodeExpression iniLength)
        {
            // Declares a rank-1 array and creates it with iniLength elements, e.g. int[] buf = new
            // int[n];.
            return new CodeVariableDeclarationStatement() { Type = new CodeTypeReference(new CodeTypeReference(type), 1), Name = instanceName, InitExpression = new CodeArrayCreateExpression(type, iniLength) };
        }

        public static CodeStatement BuildInitializeDelaration(string varibleName, Type type, CodePrimitiveExpression iniValue)
        {
            return new CodeVariableDeclarationStatement() { Type = new CodeTypeReference(type), Name = varibleName, InitExpression = iniValue };
        }

        public static CodeStatement BuildPropertyAssignmentStatement(CodeExpression leftExpression, CodeExpression rightExpression)
        {
            return new CodeAssignStatement() { Left = leftExpression, Right = rightExpression };
        }

        public static CodeStatement BuildGenericTypeInitializationStatement(string instanceName, string genericTypeName, string containedTypeName)
        {
            // Passes an empty CodeSnippetExpression as the sole constructor argument to the
            // four-argument overload.
            return BuildGenericTypeInitializationStatement(instanceName, genericTypeName, containedTypeName, new CodeSnippetExpression());
        }

        public static CodeStatement BuildGenericTypeInitializationStatement(string instanceName, string genericTypeName, Type containedType)
        {
            return BuildGenericTypeInitializationStatement(instanceName, genericTypeName, containedType, new CodeSnippetExpression());
        }

        public static CodeStatement BuildGenericTypeInitializationStatement(string instanceName, string genericTypeName, string containedTypeName, CodeExpression iniValue)
        {
            CodeVariableDeclarationStatement _result = new CodeVariableDeclarationStatement();
            _result.Name = instanceName;
            // The generic type is passed as one name string: ("List", "Order") gives
            // "List<Order>".
            _result.Type = new CodeTypeReference(string.Format("{0}<{1}>", genericTypeName, containedTypeName));
            // The creation expression reuses the declared type reference, so the declaration and
            // the new name the same type.
            _result.InitExpression = new CodeObjectCreateExpression(_result.Type, iniValue);
            return _result;
        }

        public static CodeStatement BuildGenericTypeInitializationStatement(string instanceName, string genericTypeName, Type containedType, CodeExpression iniValue)
        {
            CodeVariableDeclarationStatement _result = new CodeVariableDeclarationStatement();
            _result.Name = instanceName;
            // Qualifies the contained type with its namespace: typeof(Guid) gives "System.Guid",
            // hence "List<System.Guid>".
            string _ObjName = string.Format("{0}.{1}", containedType.Namespace, containedType.Name);
            _result.Type = new CodeTypeReference(string.Format("{0}<{1}>", genericTypeName, _ObjName));
            _result.InitExpression = new CodeObjectCreateExpression(_result.Type, iniValue);
            return _result;
        }

        public static CodeStatement BuildGenericVariableDeclaration(string variableName, string genericTypeName, string containedTypeName)
        {
            // Declares the generic variable with no initial value.
            return new CodeVariableDeclarationStatement() { Name = variableName, Type = new CodeTypeReference(string.Format("{0}<{1}>", genericTypeName, containedTypeName)) };
        }

        public static CodeStatement BuildGenericVariableDeclaration(string variableName, string genericTypeName, string containedTypeName, CodeExpression assignmentExpression)
        {
            return new CodeVariableDeclarationStatement() { Name = variableName, Type = new CodeTypeReference(string.Format("{0}<{1}>", genericTypeName, containedTypeName)), InitExpression = assignmentExpression };
        }

        public TypeInstance Property(string propertyName)
        {
            // On a wrapper of order, Property("Id") yields order.Id.
            return new TypeInstance(new CodePropertyReferenceExpression() { PropertyName = propertyName, TargetObject = Expression});
        }

        public TypeInstance IndexValue(string indexName)
        {
            // The string key becomes a primitive literal: IndexValue("Name") on row yields
            // row["Name"].
            CodeIndexerExpression _indexExpression = new CodeIndexerExpression(this.Expression, new CodePrimitiveExpression[] {new CodePrimitiveExpression( indexName)});
            return new TypeInstance(_indexExpression);
        }

        public TypeInstance IndexValue(int indexName)
        {
            CodeIndexerExpression _indexExpression = new CodeIndexerExpression(this.Expression, new CodePrimitiveExpression[] { new CodePrimitiveExpression(indexName) });
            return new TypeInstance(_indexExpression);
        }

        public TypeInstance IndexValue(CodeExpression indexName)
        {
            // Accepts any expression as the index, such as a loop variable.
            CodeIndexerExpression _indexExpression = new CodeIndexerExpression(this.Expression, new CodeExpression[] { indexName });
            return new TypeInstance(_indexExpression);
        }


        public TypeInstance Method(string methodName, CodeExpression[] paramExpressions)
        {
            // paramExpressions become the call arguments, and the call itself can be chained
            // further.
            CodeMethodInvokeExpression _methodInvokeExp = new CodeMethodInvokeExpression(new CodeMethodReferenceExpression(Expression, methodName), paramExpressions);
            return new TypeInstance(_methodInvokeExp);
        }
        
        public TypeInstance LessThan(CodeExpression rightExpression)
        {
            // The current expression is the left operand: i.LessThan(n) gives i < n.
            CodeBinaryOperatorExpression _result = new CodeBinaryOperatorExpression();
            _result.Left = Expression;
            _result.Right = rightExpression;
            _result.Operator = CodeBinaryOperatorType.LessThan;
            return new TypeInstance(_result);
        }

        public TypeInstance GreaterThan(CodeExpression rightExpression)
        {
            CodeBinaryOperatorExpression _result = new CodeBinaryOperatorExpression();
            _result.Left = Expression;
            _result.Right = rightExpression;
            _result.Operator = CodeBinaryOperatorType.GreaterThan;
            return new TypeInstance(_result);
        }

        public TypeInstance Add(CodeExpression valueExpression)
        {
            // Add and Substract build arithmetic the same way: i.Add(one) gives i + 1.
            CodeBinaryOperatorExpression _result = new CodeBinaryOperatorExpression();
            _result.Left = Expression;
            _result.Right = valueExpression;
            _result.Operator = CodeBinaryOperatorType.Add;
            return new TypeInstance(_result);
        }

        public TypeInstance Substract(CodeExpression valueExpression)
        {
            CodeBinaryOperatorExpression _result = new CodeBinaryOperatorExpression();
            _result.Left = Expression;
            _result.Right = valueExpression;
            _result.Operator = CodeBinaryOperatorType.Subtract;
            return new TypeInstance(_result);
        }
     
        public CodeExpression Expression
        {
            get
            {
                return mInstanceExpression;
            }
        }
    }
}
