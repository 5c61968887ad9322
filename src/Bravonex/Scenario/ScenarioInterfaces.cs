/*
 * Declares scenario step contracts: IStepContent builds a playable ActionBehaviour from a
 * Record.State, IStepPlayer adds interruption and a record index, and IStepProcedure holds an
 * indexed list of items with push and play access.
 */
using System.Collections.Generic;

namespace Bravonex.Scenario
{
	public interface IStepContent : ITextStepContent
	{
		Bravonex.Record.Point LinkTo { get; }
		bool Locked { get; }
		BacklogManager.MyItem BacklogItem { get; }
		Bravonex.Helper.ActionBehaviour CreatePlay(Bravonex.Record.State state);
	}

	public interface IStepPlayer : Bravonex.Helper.ActionBehaviour
	{
		void Interrupt();
		int RecordIndex { get; }
	}

	public interface IStepProcedure<Type>
	{
		int Count { get; }
		int RecordIndex { get; }
		int PlayIndex { get; }
		bool IsCompleted { get; }
		Bravonex.Record.State State { get; }
		NovelManager Manager { get; }
		Type Item(int index);
		IEnumerable<Type> List { get; }
		void Push(Type item);
		Bravonex.Helper.ActionBehaviour GetPlay(bool nonForward);
	}
}
