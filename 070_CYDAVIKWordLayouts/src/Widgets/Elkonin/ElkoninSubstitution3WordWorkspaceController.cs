/*
 * Makes the second wrong-answer feedback run the base class's third feedback step, and throws if
 * the third step itself is ever invoked.
 */
using System;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.WordLayouts.Widgets.Elkonin
{
	public class ElkoninSubstitution3WordWorkspaceController : ElkoninSubstitutionWorkspaceController
	{
		protected override async UniTask WrongAnswerFeedbackTwo()
		{
			await base.WrongAnswerFeedbackThree();
		}
		
		protected override UniTask WrongAnswerFeedbackThree()
		{
			throw new Exception("Should not be invoked");
		}
	}
}
