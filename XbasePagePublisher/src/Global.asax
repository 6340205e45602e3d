<%@ Application Inherits="XbasePagePublisher.Global" %>
