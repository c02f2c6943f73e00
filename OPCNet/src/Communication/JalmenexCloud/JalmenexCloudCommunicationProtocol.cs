using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;
using OPCNet.Communication.JalmenexCloud.Model;
using OPCNet.Communication.Logging.Interfaces;
using OPCNet.Model.Configuration.Additional;
using OPCNet.Model.Runtime;

namespace OPCNet.Communication.JalmenexCloud
{
	/// <summary>
	/// Протокол облачного сервиса Jalmenex Cloud: HTTP и JSON, пути - от адреса сервиса (IAppSettings.JalmenexCloudUrl).
	/// POST login {"login", "password"} -> {"token"}; остальные запросы - с заголовком "Authorization: Bearer &lt;token&gt;".
	/// GET devices -> [устройства]; узел с "childNodes" - устройство или группа {"id", "name", "childNodes": [узлы]},
	/// без них - параметр {"id", "name", "access": "Read"|"ReadWrite", "type": название типа JalmenexCloudTypeValues}.
	/// GET devices/{id устройства}/parameters/{id параметра} -> {"value"}; PUT туда же {"value"} пишет значение и возвращает его.
	/// Ошибка - код HTTP (401 - нет входа или токен не действует) и {"error": текст}.
	/// </summary>
	public class JalmenexCloudCommunicationProtocol : ICommunicationProtocol, IJalmenexCloudCommunicationProtocol
	{
		private const int Unauthorized = (int) HttpStatusCode.Unauthorized;

		private readonly IPackageLogging _logging;
		private readonly HttpClient _client;
		private readonly JalmenexCloudTypeValues _typeValues = new JalmenexCloudTypeValues();
		private string _login;
		private string _password;
		private string _token;
		private bool _userAuthRequested;

		public JalmenexCloudCommunicationProtocol(IPackageLogging logging, string url, string login, string psw)
		{
			_logging = logging ?? throw new ArgumentNullException(nameof(logging));
			_client = new HttpClient { BaseAddress = new Uri(url) };
			_login = login;
			_password = psw;
		}

		/// <summary>
		/// Для импорта устройств: адрес сервиса из настроек, логин и пароль спрашиваются через NeedUserAuth.
		/// </summary>
		public JalmenexCloudCommunicationProtocol(IPackageLogging logging, IAppSettings settings)
			: this(logging, settings.JalmenexCloudUrl, null, null)
		{
		}

		public event EventHandler NeedUserAuth;

		public void Open()
		{
			_userAuthRequested = false;
			TryLogIn();
		}

		public void Close()
		{
			_token = null;
		}

		public void Authentication(string login, string password)
		{
			_userAuthRequested = false;
			_login = login;
			_password = password;
			_token = null;
			TryLogIn();
		}

		public IEnumerable<CloudGroup> GetDevices()
		{
			return Send(HttpMethod.Get, "devices", null, Token(), Timeout.Infinite).Select(device => (CloudGroup) ToNode(device)).ToList();
		}

		public object Read(ICommunicationDevice device, TagObject tag)
		{
			var value = Send(HttpMethod.Get, ParameterPath(device, tag), null, Token(), device.Config.TimeOut)["value"];
			return value.ToObject(_typeValues.GetValueType(tag.Config.TypeDataValue));
		}

		public void Write(ICommunicationDevice device, TagObject tag, object value)
		{
			var typed = Convert.ChangeType(value, _typeValues.GetValueType(tag.Config.TypeDataValue), CultureInfo.InvariantCulture);
			Send(HttpMethod.Put, ParameterPath(device, tag), new JObject { ["value"] = JToken.FromObject(typed) }, Token(), device.Config.TimeOut);
		}

		public void Dispose()
		{
			_client.Dispose();
		}

		private static string ParameterPath(ICommunicationDevice device, TagObject tag)
		{
			return $"devices/{((DeviceJalmenexCloudParams) device.Config.DeviceParams).ExtId}/parameters/{((TagJalmenexCloudParams) tag.Config.TagParams).ExtId}";
		}

		/// <summary>
		/// Вход без исключения: ошибка уже в журнале, а следующий запрос входит снова.
		/// </summary>
		private void TryLogIn()
		{
			try
			{
				Token();
			}
			catch (Exception e) when (e is CommunicationException || e is HttpRequestException || e is TimeoutException)
			{
			}
		}

		/// <summary>
		/// Токен входа; без него - вход с сохранённой учётной записью, а если её нет - запрос NeedUserAuth
		/// (его обработчик может сразу вызвать Authentication).
		/// </summary>
		private string Token()
		{
			if (_token == null && string.IsNullOrEmpty(_login))
			{
				RequestUserAuth();
			}
			else if (_token == null)
			{
				try
				{
					_token = (string) Send(HttpMethod.Post, "login", new JObject { ["login"] = _login, ["password"] = _password }, null, Timeout.Infinite)["token"];
				}
				catch (CommunicationException e) when (e.Code == Unauthorized)
				{
					// Отвергнутая учётная запись больше не пробуется: опрос ждёт новую.
					_login = null;
					RequestUserAuth();
				}
			}
			return _token ?? throw new CommunicationException(Unauthorized, "Jalmenex Cloud: no login");
		}

		/// <summary>
		/// NeedUserAuth - один раз до следующего Open или Authentication, а не на каждый опрос; запрос, который никто
		/// не слушает (опрос начался раньше, чем дерево среды исполнения), повторяется при следующем опросе.
		/// </summary>
		private void RequestUserAuth()
		{
			if (_userAuthRequested || NeedUserAuth == null) return;
			_userAuthRequested = true;
			NeedUserAuth?.Invoke(this, EventArgs.Empty);
		}

		private JToken Send(HttpMethod method, string path, JObject body, string token, int timeout)
		{
			var line = method + " " + path;
			// Тело запроса входа (пароль) в журнал не пишется.
			_logging.LogSend(Encoding.UTF8.GetBytes(body == null || token == null ? line : line + " " + body.ToString(Formatting.None)));
			using (var request = new HttpRequestMessage(method, path))
			using (var cancel = new CancellationTokenSource(timeout))
			{
				if (token != null)
				{
					request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
				}
				if (body != null)
				{
					request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
				}
				HttpResponseMessage response;
				try
				{
					response = _client.Send(request, cancel.Token);
				}
				catch (OperationCanceledException e)
				{
					_logging.LogError(line + ": no reply in time");
					throw new TimeoutException(line + ": no reply in time", e);
				}
				catch (HttpRequestException e)
				{
					_logging.LogError(line + ": " + e.Message);
					throw;
				}
				using (response)
				{
					var reply = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
					_logging.LogReceive(Encoding.UTF8.GetBytes(reply));
					if (!response.IsSuccessStatusCode)
					{
						if (response.StatusCode == HttpStatusCode.Unauthorized)
						{
							_token = null;
						}
						var message = $"{line}: {(int) response.StatusCode} {reply}";
						_logging.LogError(message);
						throw new CommunicationException((int) response.StatusCode, message);
					}
					return JToken.Parse(reply);
				}
			}
		}

		private BaseCloudNode ToNode(JToken json)
		{
			var children = json["childNodes"];
			if (children != null)
			{
				return new CloudGroup { Id = (int) json["id"], Name = (string) json["name"], ChildNodes = children.Select(ToNode).ToList() };
			}
			return new CloudParameter
			{
				Id = (int) json["id"],
				Name = (string) json["name"],
				AccessPermissions = json["access"].ToObject<TypeAccessPermissions>(),
				TypeDataValue = _typeValues.Types.Single(type => type.Value == (string) json["type"]).Key
			};
		}
	}
}
