/*
 * Registers integer comparison, arithmetic and absolute-value nodes. Comparison handlers pass a
 * Func<long,long,bool> to DoComparison, and arithmetic handlers pass a Func<long,long,long> to
 * DoSum. Both helpers read the "a" and "b" inputs as Int64, apply the delegate, write one output
 * and pop the call stack. Comparisons emit a bool named "out", while arithmetic emits an integer
 * named "result".
 */
using UnityEngine;
using System;
using FullSerializer;

public class IntegerMathNodeHandler
{
	public IntegerMathNodeHandler()
	{
	}

    public void Setup(StoryManager storyManager)
    {
        // Each node type maps to the handler whose delegate supplies its operator. Operands keep
        // their order, so int_less_than with a=2 and b=5 yields true.
        storyManager.SetNodeHandler( "int_equal", EqualsHandler );
        storyManager.SetNodeHandler( "int_greater_than", GreaterThanHandler );
        storyManager.SetNodeHandler( "int_greater_than_equal_to", GreaterThanOrEqualHandler );
        storyManager.SetNodeHandler( "int_less_than", LessThanHandler );
        storyManager.SetNodeHandler( "int_less_than_equal_to", LessThanOrEqualHandler );

        storyManager.SetNodeHandler( "int_add", AddHandler );
        storyManager.SetNodeHandler( "int_subtract", SubtractHandler );
        storyManager.SetNodeHandler( "int_multiply", MultiplyHandler );
        storyManager.SetNodeHandler( "int_divide", DivideHandler );

        storyManager.SetNodeHandler( "int_abs", AbsHandler );
    }

    // Comparisons
    public void EqualsHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        DoComparison( context, nodeData, inputData, EqualsDelegate );
    }

    bool EqualsDelegate( long a, long b )
    {
        return a == b;
    }

    public void GreaterThanHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        DoComparison( context, nodeData, inputData, GreaterThanDelegate );
    }

    bool GreaterThanDelegate( long a, long b )
    {
        return a > b;
    }

    public void GreaterThanOrEqualHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        DoComparison( context, nodeData, inputData, GreaterThanOrEqualDelegate );
    }

    bool GreaterThanOrEqualDelegate( long a, long b )
    {
        return a >= b;
    }

    public void LessThanHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        DoComparison( context, nodeData, inputData, LessThanDelegate );
    }

    bool LessThanDelegate( long a, long b )
    {
        return a < b;
    }

    public void LessThanOrEqualHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        DoComparison( context, nodeData, inputData, LessThanOrEqualDelegate );
    }

    bool LessThanOrEqualDelegate( long a, long b )
    {
        return a <= b;
    }

    void DoComparison( StoryContext context, fsData nodeData, fsData inputData, Func<long, long, bool> compareDelegate )
    {
        long a = inputData.AsDictionary[ "a" ].AsInt64;
        long b = inputData.AsDictionary[ "b" ].AsInt64;
        // The delegate alone decides the operator, and this helper only reads, wraps and emits.
        // For example, GreaterThanOrEqualDelegate with a=4 and b=4 gives true.
        bool resultBool = compareDelegate( a, b );
        fsData resultData = new fsData( resultBool );

        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "out", StoryVariableHelper.boolString, resultData );
        context.PopCallStack();
    }

    // Sum ops
    void AddHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        DoSum( context, nodeData, inputData, AddDelegate );
    }

    long AddDelegate( long a, long b )
    {
        return a + b;
    }

    void SubtractHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        DoSum( context, nodeData, inputData, SubtractDelegate );
    }

    long SubtractDelegate( long a, long b )
    {
        return a - b;
    }

    void MultiplyHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        DoSum( context, nodeData, inputData, MultiplyDelegate );
    }

    long MultiplyDelegate( long a, long b )
    {
        return a * b;
    }

    void DivideHandler( StoryContext context, fsData nodeData, fsData inputData )
    {
        DoSum( context, nodeData, inputData, DivideDelegate );
    }

    long DivideDelegate( long a, long b )
    {
        // Integer division truncates toward zero: a=7, b=2 gives 3, and a=-7, b=2 gives -3.
        return a / b;
    }

    void DoSum( StoryContext context, fsData nodeData, fsData inputData, Func<long, long, long> sumDelegate )
    {
        long a = inputData.AsDictionary[ "a" ].AsInt64;
        long b = inputData.AsDictionary[ "b" ].AsInt64;
        // Operands and result stay 64-bit, so nothing is narrowed to int on this path. For
        // example, SubtractDelegate with a=3 and b=10 yields -7.
        long result = sumDelegate( a, b );
        fsData resultData = new fsData( result );

        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "result", StoryVariableHelper.intString, resultData );
        context.PopCallStack();
    }
    
    // Misc ops
    void AbsHandler(StoryContext context, fsData nodeData, fsData inputData)
    {
        // The input is read as a 64-bit value and its absolute value is taken at full width.
        long value = inputData.AsDictionary["in"].AsInt64;
        long abs = Math.Abs( value );

        // The result is tagged with the int type; for example, an input of -12 emits 12 on "out".
        StoryVariableHelper.MakeNodeOutputVariable( nodeData, "out", StoryVariableHelper.intString, new fsData(abs) );
        context.PopCallStack();
    }
	
}
