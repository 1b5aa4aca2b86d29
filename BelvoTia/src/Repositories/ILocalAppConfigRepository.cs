/*
 * Contract for loading and saving local config with events; Save can skip raising Saved.
 */
using System;
using Sellaro.BelvoTia.Library;

namespace BelvoTia.Repositories
{
    public interface ILocalAppConfigRepository
    {
        event EventHandler Saved;
        event EventHandler Loaded;

        void Save(LocalAppConfig localAppConfig, bool raiseOnSaved = true);

        LocalAppConfig Load();
    }
}
