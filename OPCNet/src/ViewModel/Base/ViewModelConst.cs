namespace OPCNet.ViewModel.Base
{
    public static class ViewModelConst
    {
        /// <summary>
        /// Ключ каталога общих параметров элемента.
        /// </summary>
        public const string GeneralCatalogKey = "General";

        /// <summary>
        /// Ключ каталога параметров протокола (линии узла, устройства, тега).
        /// </summary>
        public const string ProtocolCatalogKey = "Protocol";

        /// <summary>
        /// Токен сообщения с идентификатором элемента, который надо выбрать в дереве конфигурации.
        /// </summary>
        public const string SelectElementToken = "SelectElement";
    }
}
