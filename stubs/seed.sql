-- A first start's data for the stand-in database: one venue, its administrator (login admin,
-- password admin) and a few services with their prices.
INSERT INTO Entidad (Nombre, HoraAbre, HoraCierra, Direccion, Descripcion, ManejaApp)
VALUES ('Complejo Deportivo', 6, 23, 'Calle 1 # 2-3', 'Reservas de canchas', 0);

INSERT INTO Usuario (Entidad, Nombre, Login, Contrasena, Rol)
VALUES (1, 'Administrador', 'admin', 'admin', 'ADMINISTRADOR');

INSERT INTO Servicio (Entidad, Nombre, Descripcion, Intervalo, IntervaloValor, TipoServicio, Estado, Configuracion)
VALUES (1, 'Cancha 1', 'Fútbol 5, sintética', 'HORA', 60000, 'CANCHA', 'ACTIVO',
        '{"Tarifas":[{"HoraDesde":6,"HoraHasta":17,"Tarifa":60000},{"HoraDesde":18,"HoraHasta":22,"Tarifa":80000}]}'),
       (1, 'Voleibol', 'Cancha cubierta', 'HORA', 40000, 'VOLEIBOL', 'ACTIVO', '{"Tarifas":[]}'),
       (1, 'Voleiplaya', 'Arena', 'HORA', 35000, 'VOLEIPLAYA', 'ACTIVO', '{"Tarifas":[]}');
