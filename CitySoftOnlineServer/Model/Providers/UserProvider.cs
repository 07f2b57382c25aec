using System;
using System.Collections.Generic;
using System.Linq;
using BraroLin.IxbeNiaOnline.Server.Model.DataAccess;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.IxbeNiaOnline.Server.Model.Synchronization;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
	/// <summary>
	/// Провайдер пользователей
	/// </summary>
	class UserProvider : ProviderBase
	{
		/// <summary>
		/// Интерфейс внешней системы
		/// </summary>
		private IExternalProcessor _processor;

		/// <summary>
		/// Контекст БД
		/// </summary>
		private OnlineDataContext _db;

		/// <summary>
		/// Модель данных
		/// </summary>
		private OnlineModel _model;

		/// <summary>
		/// Компаратор строк
		/// </summary>
		private StringComparer _comparer;
		
		/// <summary>
		/// Словарь пользователей по идентификатору
		/// </summary>
		private Dictionary<String, User> _users;

		/// <summary>
		/// Событие перед удалением пользователя
		/// </summary>
		public event EventHandler<BeforeUserRemoveEventArgs> BeforeUserRemove;

		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="processor">Интерфейс внешней системы</param>
		/// <param name="db">Контекст к базе данных</param>
		/// <param name="model">Модель данных</param>
		public UserProvider(IExternalProcessor processor, OnlineDataContext db, OnlineModel model)
		{
			_processor = processor;
			_db = db;
			_model = model;
			// Logins are compared case-insensitively under the current culture. Both the cache and
			// the 1C lookup use this comparer, so they match the same way.
			_comparer = StringComparer.CurrentCultureIgnoreCase;
		}

		/// <summary>
		/// Инициализация провайдера
		/// </summary>
		/// <param name="writer">Сихнронизатор записи</param>
		public void Initialize(WriteLock writer)
		{
			// Чтение данных из базы
			var dbUsers = _db.Users.ToList();
			// Создание словаря для быстрого доступа к пользователям по логину
			_users = dbUsers.ToDictionary(x => x.Login, _comparer);
		}

		/// <summary>
		/// Синхронизация пользователей с внешней системой
		/// </summary>
		public override void Synchronize()
		{
			// Takes the model write lock for the whole synchronization.
			using (var writer = _model.EnterWriteLock())
			{
				Synchronize(writer);
			}
		}

		/// <summary>
		/// Сихронизация пользователей с внешней системой
		/// </summary>
		/// <param name="writer">Сихнронизатор записи</param>
		public void Synchronize(WriteLock writer)
		{
			// Получение пользователей из внешней системы
			var oneEsUsers = _processor.GetUsers();
			// 1C names that differ only in case make ToDictionary throw before anything changes.
			var oneEsUsersByLogin = oneEsUsers.ToDictionary(x => x.Name, _comparer);

			Log.DebugFormat("Синхронизация пользователей. 1C: {0} записей", oneEsUsers.Count);

			// Удаление удаленных пользователей
			var removedLogins = _users.Keys.Where(x => !oneEsUsersByLogin.ContainsKey(x)).ToList();
			// Users in the cache whose login is no longer present in 1C.
			var removed = removedLogins.Select(x => _users[x]).ToList();
			if (removed.Any())
			{
				Log.DebugFormat("Синхронизация пользователей. К удалению: {0} записей", removed.Count);
				// Called only when there is something to remove, and before any handler sees the
				// users.
				_model.SyncData(writer);
				foreach (var item in removed)
				{
					// Обработка события перед удалением пользователя из кэша и контекста
					BeforeUserRemove?.Invoke(this, new BeforeUserRemoveEventArgs(item, writer));
					// Handlers have already run while the user is still in the cache and the
					// context. If a handler throws, the remaining users stay and SaveData is not
					// reached.
					_users.Remove(item.Login);
					_db.Users.Remove(item);
				}
			}

			// Добавление новых и обновление существующих пользователей
			var added = 0;
			foreach (var oneEsUser in oneEsUsers)
			{
				User user;
				// Looked up by the 1C Name but added by Login, with the same comparer.
				if (!_users.TryGetValue(oneEsUser.Name, out user))
				{
					user = new User(oneEsUser);
					_users.Add(user.Login, user);
					_db.Users.Add(user);
					added++;
				}
				// New users are also copied here, after the constructor.
				user.CopyFrom(oneEsUser);
			}
			Log.DebugFormat("Синхронизация пользователей. Добавлено {0} записей", added);

			// Сохранение данных в БД
			_model.SaveData(writer);
		}
		
		/// <summary>
		/// Получение всех пользователей
		/// </summary>
		public List<User> GetAll(ReadLock reader)
		{
			// Returns a copy of the cached users.
			return _users.Values.ToList();
		}

		/// <summary>
		/// Получение пользователя по логину
		/// </summary>
		/// <param name="writer">Сихнронизатор записи</param>
		/// <param name="login">Логин пользователя</param>
		/// <param name="throwIfNotFound">Признак необходимости вызова исключения, если пользователь не найден</param>
		/// <param name="synchronizeDependencies">Признак необходимости синхронизации, если пользователь не найден</param>
		public User Get(WriteLock writer, String login, Boolean throwIfNotFound = true, Boolean synchronizeDependencies = true)
		{
			// Поиск имеющихся данных
			User result;
			// A null login makes the dictionary throw ArgumentNullException.
			if (!_users.TryGetValue(login, out result))
			{
				result = null;
			}
			// Если данных нет, то синхронизировать с внешней системой
			if (result == null & synchronizeDependencies)
			{
				// Runs the synchronization under the caller's lock. The retry passes false, so
				// there is at most one synchronization per call.
				Synchronize(writer);
				// Проверить еще раз на наличие без повторной синхронизации
				result = Get(writer, login, throwIfNotFound, false);
			}
			// Unlike the providers above, this throws Exception, not KeyNotFoundException.
			if (result == null & throwIfNotFound)
			{
				throw new Exception(String.Format("Пользователь {0} не найден в справочнике.", login));
			}
			return result;
		}
	}

	/// <summary>
	/// Аргументы события перед удалением пользователя
	/// </summary>
	class BeforeUserRemoveEventArgs : EventArgs
	{
		/// <summary>
		/// Пользователь
		/// </summary>
		public User User { get; private set; }

		/// <summary>
		/// Сихнронизатор записи
		/// </summary>
		public WriteLock Writer { get; private set; }

		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="user">Пользователь</param>
		/// <param name="writer">Сихнронизатор записи</param>
		public BeforeUserRemoveEventArgs(User user, WriteLock writer)
		{
			User = user;
			Writer = writer;
		}

	}
}
