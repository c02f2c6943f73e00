/*
 * Wraps a node and, when its protocol is the cloud protocol type checked here, listens for that
 * protocol's request for user credentials. On a request it sends a messenger notification. The
 * notification's callback passes the supplied login and password back to the protocol. Cleanup
 * detaches the listener.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using OPCNet.Common;
using OPCNet.Communication.JalmenexCloud;
using OPCNet.Model.Runtime;

namespace OPCNet.ViewModel.TreeObjects
{
    public class NodeObjectViewModel : BaseObjectViewModel
	{
		public NodeObjectViewModel(BaseObject treeObject)
			: base(treeObject)
		{
			NodeObject node = treeObject as NodeObject;
			// Objects that are not NodeObject, or nodes with another protocol, get no
			// subscription.
			if (node != null && node.Protocol is JalmenexCloudCommunicationProtocol)
			{
				((JalmenexCloudCommunicationProtocol)node.Protocol).NeedUserAuth += NodeObjectViewModel_NeedUserAuth;
			}
		}

		void NodeObjectViewModel_NeedUserAuth(object sender, EventArgs e)
		{
			JalmenexCloudCommunicationProtocol protocol = sender as JalmenexCloudCommunicationProtocol;
			if (protocol != null)
			{
				MessengerInstance.Send(
										new NotificationMessageAction<UserAuthParam>(
												"GetJalmenexCloudAuth",
												auth =>
												{
													// Authentication is called only when the receiver
													// hands back a non-null value.
													if (auth != null) protocol.Authentication(auth.Login, auth.Pasword);
												}
										));
			}
		}

		public override void Cleanup()
		{
			NodeObject node = Object as NodeObject;
			if (node != null && node.Protocol is JalmenexCloudCommunicationProtocol)
			{
				((JalmenexCloudCommunicationProtocol)node.Protocol).NeedUserAuth -= NodeObjectViewModel_NeedUserAuth;
			}
			base.Cleanup();
		}
	}
}
