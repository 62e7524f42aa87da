// Stand-in for Apex services (Apex.Services, Apex.Messages): the game-wide message bus and path service.
using System;
using System.Collections.Generic;
using Apex.Messages;
using Apex.PathFinding;
using UnityEngine;

namespace Apex.Messages
{
    public interface IHandleMessage<T>
    {
        void Handle(T message);
    }
}

namespace Apex.Services
{
    public static class GameServices
    {
        static readonly MessageBus _messageBus = new MessageBus();
        static readonly PathService _pathService = new PathService();

        public static MessageBus messageBus { get { return _messageBus; } }
        public static PathService pathService { get { return _pathService; } }
    }

    /// <summary>Delivers each posted message to every subscriber of its type, in the order they subscribed.</summary>
    public sealed class MessageBus
    {
        readonly Dictionary<Type, List<object>> _handlers = new Dictionary<Type, List<object>>();

        public void Subscribe<T>(IHandleMessage<T> handler)
        {
            if (!_handlers.TryGetValue(typeof(T), out var list)) _handlers[typeof(T)] = list = new List<object>();
            if (!list.Contains(handler)) list.Add(handler);
        }

        public void Post<T>(T message)
        {
            if (!_handlers.TryGetValue(typeof(T), out var list)) return;
            foreach (IHandleMessage<T> handler in list.ToArray())
            {
                try { handler.Handle(message); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>Answers path requests at once with a straight-line path, calling the requester back before returning.</summary>
    public sealed class PathService
    {
        public void QueueRequest(BasicPathRequest request, int priority = 0)
        {
            if (request == null) throw new ArgumentNullException("request");
            var result = StraightLinePlanner.Plan(request);
            if (request.requester != null) request.requester.ConsumePathResult(result);
        }
    }
}
