/*
 * Shows the player's inbox messages, fetched from the backend, as a scrolling list in a main menu
 * panel. Show sets waitForLoading and requests the messages, first loading the friend list when
 * logged in so that senders can be matched. At the same time it starts AnimateShow, which shows a
 * loader while the request is pending. OnMessagesReceived builds the messages list and clears the
 * flag, and AnimateShow then instantiates one UI element per message. Sender avatars arrive
 * through the picture loader's onPictureLoaded event, which Show subscribes to and Hide
 * unsubscribes from; Hide scales the elements away and destroys them.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class MainMenuMessagesChildState : GuiState, IMainMenuChild
{
	private BackendManager backendManager;

	private GameObject myGo;

	private RectTransform messageContentHolder;

	private Image loader;

	/// <summary>
	/// Set to true by Show and LoadMessagesFromBackend, and cleared by each path through
	/// OnMessagesReceived; AnimateShow waits on it before building any UI.
	/// </summary>
	private bool waitForLoading;

	/// <summary>
	/// Replaced by each successful response; after AnimateShow runs, each entry also holds
	/// references to its own UI element.
	/// </summary>
	private List<Message> messages;

	/// <summary>
	/// Prefab loaded in Initialize; each message gets its own instance of it.
	/// </summary>
	private GameObject sourceMessageItem;

	/// <summary>
	/// Delete clicks are ignored while this is true.
	/// </summary>
	private bool animBusy;

	/// <summary>
	/// In seconds; the scale tweens use half of it (0.175 s).
	/// </summary>
	private float animDuration = 0.35f;

	private GigyaCommunicator gigyaCommunicator;

	private GameObject noMessages;

	public MainMenuMessagesChildState()
	{
	}

	/// <summary>
	/// One inbox entry: the backend fields copied as strings, the resolved sender, and UI
	/// references that stay null until InitMessageUIElement runs.
	/// </summary>
	public class Message
	{
		public string id;

		public string title;

		public string message;

		public string receiver_id;

		public string sender_gigya_id;

		public string icon_tag;

		public string action_tag;

		public string status;

		public string created_at;

		public string modified_at;

		public RectTransform rect;

		public RawImage profilePicture;

		public RectTransform profilePictureContainer;

		/// <summary>
		/// OnMessagesReceived always sets this, either to a matching friend or to a placeholder
		/// user with a default name and avatar.
		/// </summary>
		public GigyaUser fromUser;
	}

	/// <summary>
	/// Shrinks every message element to zero, then waits the full duration so the half-length
	/// tweens have finished before ClearMessages destroys the objects and the panel is hidden.
	/// </summary>
	private IEnumerator AnimateClose()
	{
		if (this.messages != null)
		{
			foreach (MainMenuMessagesChildState.Message message in this.messages)
			{
				message.rect.DOScale(Vector3.zero, this.animDuration / 2f);
			}
			if (this.noMessages != null && this.noMessages.activeSelf)
			{
				this.noMessages.transform.DOScale(Vector3.one, this.animDuration / 2f);
			}
		}
		yield return new WaitForSeconds(this.animDuration);
		this.ClearMessages();
		this.SetVisible(false);
	}

	/// <summary>
	/// The loader appears only if the request is still pending after the opening delay. Any response
	/// in OnMessagesReceived clears waitForLoading; until then this
	/// coroutine polls every frame.
	/// </summary>
	private IEnumerator AnimateShow()
	{
		// The panel appears at once, but the loader appears only if the response has not arrived
		// after the first 0.35 s.
		this.SetVisible(true);
		yield return new WaitForSeconds(this.animDuration);
		if (this.waitForLoading)
		{
			this.loader.gameObject.SetActive(true);
			// The loader starts fully transparent and fades in over animDuration.
			this.loader.color = new Color(1f, 1f, 1f, 0f);
			this.loader.DOFade(1f, this.animDuration);
			yield return new WaitForSeconds(this.animDuration);
			while (this.waitForLoading)
			{
				yield return null;
			}
			this.loader.DOFade(0f, this.animDuration);
			yield return new WaitForSeconds(this.animDuration);
		}
		// The loader is turned off on both paths, whether or not it was ever shown.
		this.loader.gameObject.SetActive(false);
		// messages stays null if no successful response has arrived yet, for example after a
		// failed first request, and then no elements are built.
		if (this.sourceMessageItem != null && this.messages != null)
		{
			Jets.Log(string.Concat("ShowMessages: ", this.messages.Count));
			foreach (MainMenuMessagesChildState.Message message in this.messages)
			{
				this.InitMessageUIElement(message);
			}
			base.StartCoroutine(this.AnimateAddMessages());
		}
	}

	/// <summary>
	/// Destroys only the UI objects; the list itself stays in place until OnMessagesReceived
	/// replaces it. Entries that were never built have a null rect and are skipped.
	/// </summary>
	private void ClearMessages()
	{
		if (this.messages == null || this.messages.Count == 0)
		{
			return;
		}
		foreach (MainMenuMessagesChildState.Message message in this.messages)
		{
			if (message.rect != null)
			{
				UnityEngine.Object.Destroy(message.rect.gameObject);
			}
		}
	}

	public string GetTitleDictKey()
	{
		return "MainMenuChild_Messages";
	}

	public void Hide()
	{
		// The close animation runs as a coroutine, but the event is removed at once, so pictures
		// that arrive during the close are not applied.
		base.StartCoroutine(this.AnimateClose());
		// Pairs with the subscription in Show; without it, each later Show would add another
		// handler.
		this.gigyaCommunicator.pictureLoader.onPictureLoaded -= new PictureLoadedHandler(this.OnPictureLoaded);
	}

	/// <summary>
	/// Instantiates the prefab under the content holder and fills in its avatar, texts, icon and
	/// delete button for one message.
	/// </summary>
	private void InitMessageUIElement(Message message)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.sourceMessageItem);
		message.rect = gameObject.GetComponent<RectTransform>();
		// The world position is kept on reparenting, so the scale is reset to one on the next
		// line.
		message.rect.SetParent(this.messageContentHolder, true);
		message.rect.localScale = Vector3.one;
		// Elements are appended in list order, so they keep the order of the backend array.
		message.rect.SetAsLastSibling();
		message.profilePictureContainer = UGuiHelper.GetComponentInChild<RectTransform>(gameObject, "r_AvatarContainer");
		message.profilePicture = UGuiHelper.GetComponentInChild<RawImage>(gameObject, "r_AvatarPicture");
		Jets.Log("fromUser is " + message.fromUser);
		if (message.fromUser == null)
		{
			if (message.profilePictureContainer != null)
			{
				message.profilePictureContainer.gameObject.SetActive(false);
			}
		}
		else if (message.profilePicture != null)
		{
			if (message.fromUser.ProfilePicture == null)
			{
				// The download is asynchronous; OnPictureLoaded later matches the URL and applies
				// the texture.
				this.gigyaCommunicator.pictureLoader.LoadPicture(message.fromUser.ProfilePictureUrl, null);
			}
			else
			{
				message.profilePicture.texture = message.fromUser.ProfilePicture;
			}
		}
		Text component = UGuiHelper.GetComponentInChild<Text>(message.rect.gameObject, "r_TxtTitle");
		Text item = UGuiHelper.GetComponentInChild<Text>(message.rect.gameObject, "r_TxtMessage");
		if (component != null && item != null)
		{
			// Challenge messages use the title as a dictionary template filled with the sender's
			// first name, and wrap a non-empty body in a second template; every other message
			// shows its raw title and body.
			if (message.fromUser != null && message.icon_tag.Contains("challenge"))
			{
				component.text = DictionaryManager.Instance.GetDynamicText(message.title, new string[] { "FriendFirstName", message.fromUser.FirstName });
				if (string.IsNullOrEmpty(message.message))
				{
					item.text = string.Empty;
				}
				else
				{
					item.text = DictionaryManager.Instance.GetDynamicText("ReceiveMessage_MessageFromFriend", new string[] { "Message", message.message });
				}
			}
			else
			{
				component.text = message.title;
				item.text = message.message;
			}
		}
		Image image = UGuiHelper.GetComponentInChild<Image>(gameObject, "r_Icon");
		if (image != null)
		{
			// An icon_tag with no case here leaves only the folder path. The sprite is assigned
			// only when the load returns a Sprite; otherwise the prefab's own image remains.
			string str = "Textures/Interface/MessageIcons/";
			switch (message.icon_tag)
			{
				case "reward_wing":
				{
					str = string.Concat(str, "Icon_Wing");
					break;
				}
				case "reward_stamp":
				{
					str = string.Concat(str, "Icon_Stamp");
					break;
				}
				case "challenge_won":
				{
					str = string.Concat(str, "Icon_Won");
					break;
				}
				case "challenge_lost":
				{
					str = string.Concat(str, "Icon_Lost");
					break;
				}
			}
			Sprite sprite = (Sprite)Resources.Load(str, typeof(Sprite));
			if (sprite != null)
			{
				image.sprite = sprite;
			}
		}
		// The click handler receives this Message instance, so a delete acts on the entry it was
		// built for.
		UGuiHelper.AddOnClickListener<Message>(GameObjectHelper.FindChildByName(gameObject, "r_BtnDelete"), new UIEvent<Message>(this.OnMessageBtnDelete), message, "ButtonBlue", true);
	}

	/// <summary>
	/// The response arrives in OnMessagesReceived.
	/// </summary>
	private void LoadMessagesFromBackend()
	{
		this.waitForLoading = true;
		if (this.backendManager != null)
		{
			this.backendManager.GetMessages(new BackendManager.RequestResponseDelegate(this.OnMessagesReceived), false);
		}
	}

	/// <summary>
	/// The result and the list are ignored; messages are requested either way, and senders are
	/// later looked up in gigyaCommunicator.Friends.
	/// </summary>
	private void OnFriendsReceived(bool succesfull, string reason, List<GigyaUser> friends)
	{
		this.LoadMessagesFromBackend();
	}

	private void OnMessageBtnDelete(Message target)
	{
		if (this.animBusy)
		{
			return;
		}
		base.StartCoroutine(this.AnimateRemoveMessage(target));
	}

	/// <summary>
	/// When the response is Ok and holds a JArray, this destroys the old elements and rebuilds the
	/// list, resolving each sender by matching sender_gigya_id against friend UIDs. An empty array
	/// shows the no-messages label instead.
	/// </summary>
	private void OnMessagesReceived(BackendManager.ResponseType responseType, object responseData)
	{
		// Failed requests clear waitForLoading and leave the previous list in place.
		if (responseType != BackendManager.ResponseType.Ok)
		{
			this.waitForLoading = false;
			return;
		}
		Jets.Log(string.Concat(new object[] { "OnMessagesReceived: ", responseType.ToString(), "\n", responseData }));
		if (!(responseData is JArray))
		{
			Jets.LogError("OnMessagesReceived error: Not an array!");
			this.waitForLoading = false;
			return;
		}
		this.ClearMessages();
		JArray jArray = (JArray)responseData;
		this.messages = new List<Message>(jArray.Count);
		if (jArray.Count > 0)
		{
			for (int i = 0; i < jArray.Count; i++)
			{
				JObject item = (JObject)jArray[i];
				if (item == null)
				{
					Jets.Log(string.Concat("Message item null @", i));
				}
				else
				{
					string gigyaFriendId = item["sender_gigya_id"].ToString();
					GigyaUser gigyaUser = null;
					if (this.gigyaCommunicator.Friends != null)
					{
						gigyaUser = this.gigyaCommunicator.Friends.Find((GigyaUser x) => x.UID == gigyaFriendId);
					}
					if (gigyaUser == null)
					{
						// The placeholder already has a ProfilePicture, so InitMessageUIElement
						// assigns it directly and starts no download.
						gigyaUser = new GigyaUser()
						{
							FirstName = DictionaryManager.Instance.GetDynamicText("ReceiveMessage_DefaultFriendName", new string[0])
						};
						gigyaUser.ProfilePicture = (Texture2D)Resources.Load("Textures/Interface/MessageIcons/DefaultAvatar", typeof(Texture2D));
					}
					string str = item["action_tag"].ToString();
					// This filter uses action_tag, while InitMessageUIElement uses icon_tag to
					// choose the challenge text format.
					if (!this.gigyaCommunicator.IsLoggedIn && str.Contains("challenge"))
					{
						Jets.Log("Tried to add message but user is not logged in and this is a challenge from a friend so we can't show it.");
					}
					else
					{
						this.messages.Add(new MainMenuMessagesChildState.Message()
						{
							id = item["id"].ToString(),
							title = item["title"].ToString(),
							message = item["message"].ToString(),
							receiver_id = item["receiver_id"].ToString(),
							sender_gigya_id = item["sender_gigya_id"].ToString(),
							icon_tag = item["icon_tag"].ToString(),
							action_tag = item["action_tag"].ToString(),
							status = item["status"].ToString(),
							created_at = item["created_at"].ToString(),
							modified_at = item["modified_at"].ToString(),
							fromUser = gigyaUser
						});
					}
				}
			}
		}
		else if (this.noMessages != null)
		{
			this.noMessages.SetActive(true);
			// Grows from zero to full size over 0.175 s.
			this.noMessages.transform.localScale = Vector3.zero;
			this.noMessages.transform.DOScale(Vector3.one, this.animDuration / 2f);
		}
		// Cleared only after the list is complete, so AnimateShow never builds UI from a partly
		// filled list.
		this.waitForLoading = false;
		// This logs the array length, which also counts entries skipped above.
		Jets.Log(string.Concat("OnMessagesReceived - messages loaded: ", jArray.Count));
	}

	/// <summary>
	/// Updates every message whose sender has this picture URL, so several messages from one friend
	/// all receive it. The texture is also cached on the user, so elements built later can use it
	/// without another download.
	/// </summary>
	private void OnPictureLoaded(Texture2D loadedPicture, string url)
	{
		if (this.messages != null)
		{
			foreach (MainMenuMessagesChildState.Message message in this.messages)
			{
				if (message == null || message.fromUser == null || !(message.fromUser.ProfilePictureUrl == url))
				{
					continue;
				}
				message.fromUser.ProfilePicture = loadedPicture;
				if (message.profilePicture != null)
				{
					message.profilePicture.texture = loadedPicture;
				}
			}
		}
	}

	/// <summary>
	/// Looks up collaborators and child objects and hides the no-messages label and the panel root
	/// until Show.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		this.backendManager = UnityEngine.Object.FindObjectOfType<BackendManager>();
		this.gigyaCommunicator = this.stateManager.ManagerSystem.Get<GigyaCommunicator>();
		this.myGo = base.gameObject;
		this.noMessages = GameObjectHelper.FindChildByName(this.myGo, "r_NoMessages");
		if (this.noMessages != null)
		{
			this.noMessages.SetActive(false);
		}
		if (this.myRect != null)
		{
			this.messageContentHolder = UGuiHelper.GetComponentInChild<RectTransform>(this.myRect.gameObject, "r_ContentHolder");
			this.myRect.gameObject.SetActive(false);
		}
		this.loader = UGuiHelper.GetComponentInChild<Image>(this.myGo, "r_Loader");
		this.sourceMessageItem = (GameObject)Resources.Load("GameFlow/States/MainMenuScene/MessageElement");
	}

	public void SetParent(MainMenuState parent)
	{
	}

	/// <summary>
	/// The flag is set before any request starts, so AnimateShow sees the pending state. When
	/// logged in, friends load first so that sender matching in OnMessagesReceived has the friend
	/// list.
	/// </summary>
	public void Show()
	{
		AnalyticsHelper.HandleOpenMessages();
		if (this.noMessages != null)
		{
			this.noMessages.SetActive(false);
		}
		this.waitForLoading = true;
		if (this.gigyaCommunicator.IsLoggedIn)
		{
			this.gigyaCommunicator.GetFriends(new GigyaFriendsCallback(this.OnFriendsReceived));
		}
		else
		{
			this.LoadMessagesFromBackend();
		}
		this.gigyaCommunicator.pictureLoader.onPictureLoaded += new PictureLoadedHandler(this.OnPictureLoaded);
		base.StartCoroutine(this.AnimateShow());
	}
}
