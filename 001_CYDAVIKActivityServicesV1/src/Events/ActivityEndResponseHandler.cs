/*
 * Callback signature that receives an activity end response, with no sender argument.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Events
{
	public delegate void ActivityEndResponseHandler(IActivityEndResponse endReposnse);
}
