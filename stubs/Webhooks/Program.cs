// Stand-in for the outside workflow server: starts the webhook stand-in (see WebhookServer.cs).
Webhooks.WebhookServer.Build(args).Run();
